/*
 * Each time the object is enabled, fills the nickname text and flag image from GlobalData, looking
 * the flag sprite up by name in Main's sprite list.
 */
using UnityEngine;
using UnityEngine.UI;

public class Setting_Main_Manager : MonoBehaviour
{
    public Text NickName;
    public Image FlagImage;

    Main mainManager;
    private void OnEnable()
    {
        if(mainManager == null)
        {
            mainManager = FindObjectOfType<Main>();
        }

        NickName.text = GlobalData.Nickname;
        FlagImage.sprite = mainManager.AllFalgSprite.Find(x => x.name == GlobalData.nameFlag);
    }

}
