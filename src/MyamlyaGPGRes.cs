/*
 * Declares constant achievement identifier strings in one static class; C# const values are
 * compiled into each place that uses them, so changing one needs that code rebuilt too.
 */
using GooglePlayGames;
using System;
using UnityEngine;

public static class MyamlyaGPGRes
{
    public const string achievement_ultimate_brain = "YOUR_ACHIEVEMENT_ID_ULTIMATE_BRAIN";
    public const string achievement_that_was_difficult = "YOUR_ACHIEVEMENT_ID_THAT_WAS_DIFFICULT";
    public const string achievement_180_iq = "YOUR_ACHIEVEMENT_ID_180_IQ";
    public const string achievement_go_on = "YOUR_ACHIEVEMENT_ID_GO_ON";
    public const string achievement_impressing = "YOUR_ACHIEVEMENT_ID_IMPRESSING";
    public const string achievement_you_got_it = "YOUR_ACHIEVEMENT_ID_YOU_GOT_IT";
}
