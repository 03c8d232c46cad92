/*
 * Writes the English or Russian string into the attached Text, using the manager's shared font and
 * weight. It localizes once in Start and again each time LocalizationManager calls Localize.
 * Language codes other than 0 and 1 leave the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour
{

    public string eng;
    public string rus;
    public Font specialFont;
    public FontStyle specialFontStyle;
    public Text text;

    private void Start()
    {
        Localize(PlayerData.instance.language);
    }

    public void Localize(int lang)
    {
        // Fetched on every call, so the field always points at this object's own Text.
        text = GetComponent<Text>();
        switch (lang)
        {
            //English locals
            case 0:
                text.text = eng;
                text.font = LocalizationManager.instance.font;
                if (LocalizationManager.instance.bold)
                {
                    text.fontStyle = FontStyle.Bold;
                }
                else
                {
                    text.fontStyle = FontStyle.Normal;
                }

                // Per-object overrides are applied after the shared settings, and a style of
                // Normal counts as no override. Only the English branch uses them, so Russian text
                // always gets the shared font and style.
                if (specialFont != null)
                {
                    text.font = specialFont;
                }

                if (specialFontStyle != FontStyle.Normal)
                {
                    text.fontStyle = specialFontStyle;
                }

                if (GetComponentInParent<LevelButton>())
                {
                    // The prefix is built from the stored string, not the current text, so it
                    // doesn't pile up across frames: level 3 with "Forest" shows "3.Forest".
                    text.text = GetComponentInParent<LevelButton>().levelNumber + "." + text.text;
                }

                break;

            //Russian locals
            case 1:
                text.text = rus;
                text.font = LocalizationManager.instance.font;

                if (LocalizationManager.instance.bold)
                {
                    text.fontStyle = FontStyle.Bold;
                }
                else
                {
                    text.fontStyle = FontStyle.Normal;
                }

                if (GetComponentInParent<LevelButton>())
                {
                    text.text = GetComponentInParent<LevelButton>().levelNumber + "." + text.text;
                }

                break;
        }
    }
}
