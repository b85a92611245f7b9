/*
 * Switches an object between its original scale for portrait and an enlarged scale for landscape,
 * checked at Start and whenever the orientation-change event fires. With UITextureTypeUpdate set,
 * the UITexture also switches between Simple drawing in portrait and Tiled drawing in landscape.
 */
using UnityEngine;

public class RotateBgScaler : MonoBehaviour {
    public bool UITextureTypeUpdate = true;
    public bool LandscapeDebug = false;

    UITexture m_pTex = null;

    Vector3 m_vCurScale = Vector3.zero;
    Vector3 m_vLandscapeScale = Vector3.zero;

	void Awake()
	{
        m_vCurScale = transform.localScale;
        // An original scale of (1, 1, 1) with a rate of 1.5 gives (1.5, 1.5, 1.5).
        m_vLandscapeScale = m_vCurScale * GameDataManager.LanscapeRate;

        if(UITextureTypeUpdate) {
          m_pTex = GetComponent<UITexture>();
        }
	}
	
	void Start()
	{
        OnChangeScreenOrientation();
	}

    void OnEnable() 
    {
        GameDataManager.ChangeScreenOrientaion += OnChangeScreenOrientation;
    }
    
    void OnDisable()
    {
        GameDataManager.ChangeScreenOrientaion -= OnChangeScreenOrientation;
    }
    
    public void SetLandscapeScale( float scaleRate )
    {
        // Takes effect on the next switch into landscape; a landscape scale already applied stays
        // until a return to portrait.
        m_vLandscapeScale = m_vCurScale * scaleRate;
    }
    
    void OnChangeScreenOrientation()
    {
		if(GameDataManager.GameDatas == null) {
			return;
		}
        
        // The x component marks which scale is applied, so each branch writes only on a change;
        // LandscapeDebug forces the landscape branch.
        if(GameDataManager.GameDatas.screen_portrait && !LandscapeDebug) 
        {
            if(transform.localScale.x != m_vCurScale.x) {
                transform.localScale = m_vCurScale;
                if(UITextureTypeUpdate) {
                   m_pTex.type = UIBasicSprite.Type.Simple;
                }
            }
        }
        else if(!GameDataManager.GameDatas.screen_portrait || LandscapeDebug) {
            if(transform.localScale.x == m_vCurScale.x) {
                transform.localScale = m_vLandscapeScale;
                if(UITextureTypeUpdate) {
                  m_pTex.type = UIBasicSprite.Type.Tiled;
                }
            }
        }
    }
}
