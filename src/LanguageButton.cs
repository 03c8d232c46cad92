/*
 * Every frame shows the eng sprite when PlayerData's language is 0 and the rus sprite for any
 * other value.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButton : MonoBehaviour
{
    public Sprite eng;
    public Sprite rus;
    private void Update()
    {
        Sprite sprite = PlayerData.instance.language==0 ? eng : rus;
        GetComponent<Image>().sprite = sprite;
    }

}
