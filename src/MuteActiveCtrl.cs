/*
 * Finds the scene object named MuteBtn and its Texture child once in Awake, then enables both
 * their UIButton and UITexture when settings open and disables both when settings close.
 */
using UnityEngine;

public class MuteActiveCtrl : MonoBehaviour {
   private GameObject MuteBtn;
   private GameObject MuteTexture;

   void Awake()
    {
        MuteBtn = GameObject.Find( "MuteBtn" );
        MuteTexture = MuteBtn.transform.FindChild( "Texture" ).gameObject;
    }

   public void SettingBtnPush()
    {
        MuteBtn.GetComponent<UIButton>().enabled = true;
        MuteTexture.GetComponent<UITexture>().enabled = true;
    }

   public void CloseBtnPush()
    {
        MuteBtn.GetComponent<UIButton>().enabled = false;
        MuteTexture.GetComponent<UITexture>().enabled = false;
    }
}
