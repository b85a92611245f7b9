/*
 * Places a background layer at a stored portrait or landscape position chosen by the game data's
 * portrait flag, and places it again whenever the orientation-change event fires. In landscape it
 * also shifts the layer every frame by the device's acceleration.
 */
using UnityEngine;

/// <summary>
/// 背景レイヤーを画面の向きの位置に置き、横向きでは端末の傾きで動かす.
/// </summary>
public class BgAccMvCtrl : MonoBehaviour
{
	/// <summary>
	/// 横向きで傾きに掛ける率.
	/// </summary>
	public float LandscapeMvRate = 1.0f;

	/// <summary>
	/// Both positions come from Initialize; until it runs they are zero.
	/// </summary>
	private Vector2 m_vPortraitPos, m_vLandscapePos;

	void OnEnable()
	{
		GameDataManager.ChangeScreenOrientaion += OnChangeScreenOrientation;
	}

	void OnDisable()
	{
		GameDataManager.ChangeScreenOrientaion -= OnChangeScreenOrientation;
	}

	/// <summary>
	/// 縦横の位置を設定して置く.
	/// </summary>
	public void Initialize( Vector2 portraitPos, Vector2 landscapePos )
	{
		m_vPortraitPos = portraitPos;
		m_vLandscapePos = landscapePos;
		// Places the layer now instead of waiting for the next orientation event.
		OnChangeScreenOrientation();
	}

	void OnChangeScreenOrientation()
	{
		if( GameDataManager.GameDatas == null ) return;
		transform.localPosition = GameDataManager.GameDatas.screen_portrait ? m_vPortraitPos : m_vLandscapePos;
	}

	void Update()
	{
		if( GameDataManager.GameDatas == null || GameDataManager.GameDatas.screen_portrait ) return;
		Vector3 acc = Input.acceleration;
		// Example: with LandscapeMvRate 1 and acceleration (0.2, -0.5, z), the layer sits at the
		// landscape position plus (0.2, -0.5). The z of the acceleration is dropped, and
		// localPosition's z becomes 0.
		transform.localPosition = m_vLandscapePos + new Vector2( acc.x, acc.y ) * LandscapeMvRate;
	}
}
