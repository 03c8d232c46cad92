/*
 * Shows a short text warning over an image and fades both out. SetText picks the English string
 * when LocalizationManager's language is 0 and the other string otherwise. ShowWindow reapplies
 * the cached colors with a raised alpha, then Fade starts a two-second CrossFadeAlpha to 0 on the
 * image and the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LackOfMoneyShower : MonoBehaviour
{
    public Image img;
    public Text text;
    public Color ic;
    public Color tc;
    private string showingString;

    /// <summary>
    /// Caches the starting colors so ShowWindow can reapply them with a changed alpha.
    /// </summary>
    private void Awake()
    {
        ic = img.color;
        tc = text.color;
    }

    public void SetText(string str)
    {
        showingString = str;
        text.text = showingString;
    }

    public void SetText(string en, string rus)
    {
        if (LocalizationManager.instance.language == 0)
        {
            showingString = en;
        }
        else
        {
            showingString = rus;
        }
        text.text = showingString;
    }

    public void ShowLackOfMoney()
    {
        SetText("Not enough money", "Не хватает звездочек");
        ShowWindow();
    }

    void ShowWindow()
    {
        ic.a = 255f;
        tc.a = 255f;
        img.CrossFadeAlpha(255f, 5f, true);
        text.CrossFadeAlpha(255f, 5f, true);

        img.color = ic;
        text.color = tc;
        Fade();
    }

    public void ShowWarning(string str)
    {
        SetText(str);
        ShowWindow();
    }

    public void ShowWarning(string en, string rus)
    {
        SetText(en, rus);
        ShowWindow();
    }

    void Fade()
    {
        img.CrossFadeAlpha(0f, 2f, true);
        text.CrossFadeAlpha(0f, 2f, true);
    }
}
