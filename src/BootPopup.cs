/*
 * A full-screen boot overlay that shows a progress bar, a label naming the current GuideType and a
 * name texture while the game downloads, loads or checks versions. Awake hides everything, and
 * Initialize must be called to reveal it and reset the bar; for Download, Initialize also starts
 * the mini game and subscribes to its finish event. Callers drive the bar through SetProgress, and
 * in Loading mode Update fades the widget out once the bar reaches 1. OnFinishMiniGame is the
 * shared exit path, reached from the fade, from the mini game's event or from MiniGameTimeUp, and
 * it raises FinishMiniGame only in Download mode.
 */
using UnityEngine;
using System;
public class BootPopup : MonoBehaviour {
    public enum GuideType {
        Download,
        Loading,
        VersionCheck,
        Complete
    }
	#region メンバ変数
	/// <summary>
	/// ミニゲーム再生終了Delegate
	/// </summary>
    public System.Action	FinishMiniGame;

	/// <summary>
	/// 通信中管理ゲームオブジェクト
	/// </summary>
    public GameObject           ProgressBgObj;

    public DownloadMiniGameManager DownloadMiniGameMng;
    public UITexture    ComNameTex;
    public UITexture    ProgressBarTex;
    public UILabel      GuideLbl;

	/// <summary>
	/// フェードアウト速度
	/// </summary>
	public float FadeoutRate = 1.0f;

    private UIWidget    m_pWidget;
    private GuideType   m_eGuideType;
    #endregion

	/// <summary>
	/// 初期化
	/// </summary>
    private void Awake()
    {
        m_pWidget = GetComponent<UIWidget>();
        
        ProgressBgObj.SetActive(false);

        // Sizes the widget to its source image's pixel size; mainTexture must already be assigned
        // in the scene, or this line throws a NullReferenceException.
        ComNameTex.width = ComNameTex.mainTexture.width;
        ComNameTex.height = ComNameTex.mainTexture.height;
        ComNameTex.enabled = false;
        gameObject.SetActive(false);
    }

    public void Initialize(GuideType type)
    {
        ProgressBarTex.fillAmount = 0;
        gameObject.SetActive(true);
        ComNameTex.enabled = true;
        ProgressBgObj.SetActive(true);

        if (m_pWidget != null)
        {
            m_pWidget.alpha = 1.0f;
        }
        if (type == GuideType.Download)
        {
            // The handler is added on every Download call, and no code here removes it.
            DownloadMiniGameMng.FinishGame += OnFinishMiniGame;
            DownloadMiniGameMng.Initialize();
        }
        m_eGuideType = type;
        GuideLbl.text = type.ToString();
    }

	/// <summary>
	/// 通信状況ゲージの変更.
	/// </summary>
	public void SetProgress( float fillAmount )
	{
		ProgressBarTex.fillAmount = fillAmount;
	}

	/// <summary>
	/// 毎フレーム実行.
	/// </summary>
	private void Update()
    {
		//インジゲーターの場合
		switch( m_eGuideType )
		{
		case GuideType.Loading:
			if( ProgressBarTex.fillAmount >= 1.0f )
			{
				//アルファ値0になったらミニゲーム終了
				if( m_pWidget.alpha > 0.0f )
				{
					// Alpha falls by FadeoutRate per second, so at the default of 1.0 a full fade
					// takes about one second; the frame after alpha reaches zero or below calls
					// OnFinishMiniGame.
					m_pWidget.alpha = m_pWidget.alpha - Time.deltaTime * FadeoutRate;
				}
				else
				{
					OnFinishMiniGame();
				}
			}
			break;
		}
	}

    public void MiniGameTimeUp()
    {
        // The label reads Complete before either branch runs, whether the mini game is told to
        // time up or the popup finishes at once.
        GuideLbl.text = GuideType.Complete.ToString();
        if (WowSystemManager.Instance.TapMiniGameFlag) DownloadMiniGameMng.TimeUp();
        else OnFinishMiniGame();
    }

	private void OnFinishMiniGame()
	{
        m_pWidget.alpha = 0;
        ComNameTex.enabled = false;
        ProgressBgObj.SetActive( false );
        gameObject.SetActive(false);

		if( m_eGuideType == GuideType.Download && FinishMiniGame != null )
		{
			FinishMiniGame();
		}
        
	}

    #region プロパティ
    public bool ProgressVisible
    {
        get { return ProgressBgObj.activeInHierarchy; }
        set { ProgressBgObj.SetActive(value); }
    }
    public bool ComNameVisible
    {
        get { return ComNameTex.enabled; }
        set { ComNameTex.enabled = value; }
    }
    #endregion
}
