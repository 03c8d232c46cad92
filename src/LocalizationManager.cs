/*
 * Keeps one persistent instance that re-applies PlayerData's language to every TextLocalizer in
 * the scene each frame. It also supplies the shared font and bold setting they use.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance = null;
    //Used to change font if language is changed
    public Font font;
    public bool bold;


    //Zero for eng, 1 for rus
    public int language;

    void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Runs every frame, so edits to a TextLocalizer's strings, such as PanelShower makes,
        // appear on the next frame.
        ChangeLanguage(PlayerData.instance.language);
    }

    public void ChangeLanguage(int lang)
    {
        language = lang;

        TextLocalizer[] texts = FindObjectsOfType<TextLocalizer>();

        foreach (TextLocalizer t in texts)
        {
            t.Localize(lang);
        }
    }
}
