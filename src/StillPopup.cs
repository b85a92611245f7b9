/*
 * Shows one still image passed in the arguments at a fixed size chosen by screen orientation, and
 * closes on the close button.
 */
using System.Collections;
using Torsato.Lib;
using UnityEngine;

/// <summary>
/// スチルポップアップ処理.
/// </summary>
public class StillPopup : TorsatoBasePopup {
	/// <summary>
	/// スチル表示用Texture.
	/// </summary>
	public UITexture StillTex	= null;
	/// <summary>
	/// スチル表示用画像.
	/// </summary>
	private Texture2D m_pStillImg = null;

	public override void Initialize(Hashtable args){
		// A missing or non-texture value leaves the image null, and Start then leaves the texture
		// untouched.
		m_pStillImg		= args ["still_image"] as Texture2D;
	}

	protected override void Start(){
		base.Start();

		if (m_pStillImg != null) {
			StillTex.mainTexture = m_pStillImg;
			// Portrait fixes the width at 750 and lets the height follow the image's aspect;
			// landscape fixes the height at 1334 and lets the width follow.
			if (GameDataManager.GameDatas.screen_portrait == true) {
				StillTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
				StillTex.width			 = 750;
			} else {
				StillTex.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				StillTex.height			 = 1334;
			}

			StillTex.fixedAspect	 = true;
		}
	}

	/// <summary>
	/// 閉じるボタンを押した時.
	/// </summary>
	public void OnClickCloseBtn(){
		m_pSoundMng.PlaySe (SoundManager.eSe.Cancel);
		Close ();
	}
}
