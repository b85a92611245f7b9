/*
 * Runs a scripted adventure scene in Unity. It reads the current scenario file into an
 * AdventureData, then each Update steps through its ScriptDatas list: one entry per touch for text
 * lines, and one entry per frame for commands such as backgrounds, sound, characters, choices and
 * jumps. A three-state sequence shares m_sCurAction, the index of the next entry, with playTalk
 * and go_label. INIT parses the file and plays the entry at the saved index, DO advances on touch,
 * auto mode or the skip flag, and EXIT hands over to the next scenario or the home scene. A
 * background swap runs as a material cutoff fade that holds back the rest of Update until it ends.
 * Progress, stamina, choices and the last background are written to the shared GameData so a later
 * load resumes at action_index, and ad placements and server rewards are handled alongside.
 */
using UnityEngine;
using System;
using System.Collections;
using Torsato.Lib;
using System.Collections.Generic;

namespace Torsato.Adventure{

    /// <summary>
    /// One instance drives the scene. Awake leaves for the home scene when
    /// GameDataManager.GameDatas is null, and most methods below use m_pGameData without a null
    /// check.
    /// </summary>
    public class TalkSystem : MonoBehaviour 
    {
        //テキスト制御
        public TextController TextControllerCom;

        //タッチスクリーン制御
        public TouchScreenCtrl TouchScreenCtrlCom;
        
        //シーン全体のアニメ用
        public Animator CameraAnim;

        //テキストスクリーンのアニメ用
        public Animator TextFieldAnim;

        //画面切り替え演出
        public bool TRANSFORM_EFFECT;
        
        //３人の立ち絵の初期化用
        public CharaImgCtrl[] CharaImgCtrls;

        //３人の立ち絵のアニメス
        public Animator[] CharaAnimatorComs;

        //テキスト画面を振動
        public bool SHAKE_TEXT_FIELD;

        //背景画面を振動
        public bool SHAKE_SCREEN;

        //タッチ待ち＾＾＾
        public GameObject ArrowMarkObj;

        //オートモードのマーク（サンドイッチマーク）
        public GameObject AutoMarkObj;

        //コマンドパネル
        public GameObject CommandPnl;

        //ヘッダーコンテンツ
        public GameObject HeaderContents;

        //ポップアップ管理者
        public PopupController PopupControllerCom;

        //背景表示
        public UITexture BackgourndTex;

        //画面の切り替え演出用マテリアル
        public Material TransformScreenMt;

        //サウンド管理
        public SoundManager SoundMngCom;

        //選択肢の情報
        public SelectWindowCtrl SelectWindowCtrlCom;

        //スタミナ切れ演出（次永）
        public NextStoryEffectCtrl NextStoryEffectCtrlCom;

        //選択肢を直進
        public bool DEBUG_SKIP;

        /// <summary>
        /// Text window whose left, right and bottom anchor offsets Awake sets to zero when
        /// TextWindowAnchorFit is on.
        /// </summary>
        public UIWidget TextWindowWidget;

        //デバック用
        private bool m_bIsDebug;

        //現在のシーン状態
        private Squence m_eSeq;

        //現在のシナリオを読み出すカウント
        private int m_sCurAction;

        //次フレームの台詞を表示させるまでの数c
        private float m_fPlayVoiceTimer;

        //f_curAnim = Animation.Animator.GetCurrentAnimatorInfo
        private AnimatorStateInfo m_fCurAnim;

        //画面振動ＯＮ／ＯＦＦ
        private bool m_bShakeScreen;

        //テキスト振動ＯＮ／ＯＦＦ
        private bool m_bShakeTextField;

        //現在のシナリオデータ
        private AdventureData m_pCurAdventureData;

        //台詞数
        private int m_sTalkNum;

        //初期化済み？
        private bool m_bInit;

        //オートモードになっている？
        private bool m_bAutoMode;

        //オートモードの開始時間
        private float m_fAutoModeNextTimer;

        //選択肢開始？
        private bool m_bIsSelectWindow;

        //背景チェンジモード開始？
        private bool m_bBgChange;

        //背景テクスチャロードが終わっているか？
        private bool m_bBgLoadEnd;

        //現在の背景情報
        private BgData m_pCurBgData;

        //次ブロックまで処理をとばす。
        private bool m_bSKip;

        //背景チェンジでＯＦＦからＯＮにする。
        private bool m_bBgChangeReverce;

        //ゲーム管理者
        private GameData m_pGameData;

        //次エピソードの演出中かどうか？
        private bool m_bPlayNextStoryEffect;

        //最初のロード
        private bool m_bFirstLoad;

        //表示したテキスト数
        private int m_sTextTagCnt;

        //タップジョイカウント
        private int m_sTapJoyReadCount;
        /// <summary>
        /// Threshold for m_sTapJoyReadCount, read in Awake from the start-up JSON with a default of
        /// 5; playTalk resets the counter once it goes above this value.
        /// </summary>
        private int m_sTapJoyReadCountMax;

        //タップジョイ表示確率
        private int m_sTapJoyDisplayPercent;

        /// <summary>
        /// Chapter-end placement shown from OnTransEffectCenter; m_bTJChapterEnd lets it show at
        /// most once, as nothing in this class clears that flag.
        /// </summary>
        private TapjoyUnity.TJPlacement m_pTJChapterEnd;
        private bool m_bTJChapterEnd;
        /// <summary>
        /// Placement for in-reading content, replaced by a fresh, re-requested one after each show
        /// while connected.
        /// </summary>
        private TapjoyUnity.TJPlacement m_pTJNowAdventureRead;

        /// <summary>
        /// Time.deltaTime cached at the start of each Update and used by the fade and both
        /// countdown timers.
        /// </summary>
        private float m_fTime;

        /// <summary>
        /// Texture from the latest completed background load, put on BackgourndTex at the bottom of
        /// the fade; a null load result leaves the earlier texture here.
        /// </summary>
        private Texture2D m_pNextBgImage;



		//変動値。インスペクターでいじれます。
		//シナリオ名（ファイル名）
		public string AdventureDataFileName = "story";
		
		//クリック時間
		public float ClickTime = 0.8f;

		//スキップする台詞送り時間。
		public float SkipDelay = 0.3f;

		//オートの台詞送り時間。
		public float AutoModeNextDelay = 0.5f;

		//台詞表記のフォント設定（サイズ）
        public int TextFontSize = 30;

        private string m_pDebugScenarioIndex = string.Empty;
        private string m_pDebugLine = string.Empty;


		//シーン状態
		public enum Squence
		{
			/// <summary>
			/// The member order matters: Update moves on with Squence.INIT + 1 and Squence.DO + 1,
			/// and OnTransEffectCenter increments past EXIT to a value no case handles.
			/// </summary>
			INIT, //初期化
			DO,　//台詞を発言
			EXIT,　//終了
		}
		//アニメ状態
        public enum AnimState
        {
            START,
            IN_L,
            IN_R,
            OUT_L,
            OUT_R,
            IN_FLOAT,
            OUT_FLOAT,
            SHAKE,
            POP,
            NOD,
            QUESTION_RIGHT,
            QUESTION_LEFT,
            ALL_OUT_FADE,
            JUMP,
            JUMP_DOUBLE,
            SWING,
            ACTIVE,
            DEACTIVE,
            SHAKE_TEXT,
            SHAKE_SCREEN,
            DOUBLE_TEXT,
            NONE,
        };
        





		/// <summary>
		/// デバック用
		/// </summary>
		void OnGUI()
		{
            // The debug panel draws only while the adventure debug flag is on and both game data
            // and a parsed scenario exist.
            if (m_bIsDebug)
            {
                if (m_pGameData == null || m_pCurAdventureData == null)
                {
                    return;
                }

                // Hidden while the current popup's name contains the DebugPopup enum name, so the
                // panel does not cover the popup it opens.
                if (PopupController.CurrentPopup == null || (PopupController.CurrentPopup != null && PopupController.CurrentPopup.name.IndexOf(PopupController.ePopup.DebugPopup.ToString()) == -1))
                {
                    GUI.Box(new Rect(0f, 0f, 170f, 320f), "DEBUG MENU");
                    GUI.Label(new Rect(10f, 20f, 150f, 200f), string.Format("route : {0}\nscenario : {1}\nline : {2} / {3}\nenergy : {4}\ngood feeling : {5}\nmax good feeling : {6}\ntap cnt : {7}", m_pGameData.route_id, m_pGameData.scenario_index, m_sCurAction, m_pCurAdventureData.ScriptDatas.Count, m_pGameData.tap_stamina,m_pGameData.good_feeling,m_pGameData.max_good_feeling,m_sTextTagCnt));

                    if (GUI.Button(new Rect(10f, 190f, 150f, 50f), "debug popup"))
                    {
                        // The debug popup receives this TalkSystem under the key talk_system, with
                        // OnChangeLanguage passed as its callback.
                        Hashtable param = new Hashtable();
                        param.Add("talk_system", this);
                        PopupController.CallPopup(PopupController.ePopup.DebugPopup, param, OnChangeLanguage);
                    }
                    if (GUI.Button(new Rect(10f, 250f, 150f, 50f), DEBUG_SKIP ? "skip off" : "skip on"))
                    {
                        // While DEBUG_SKIP is on, DO sets the touch flag every frame, so lines
                        // advance with no input.
                        DEBUG_SKIP = !DEBUG_SKIP;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the enable event.
        /// </summary>
        void OnEnable()
        {
            // Paired with the removals in OnDisable so only an enabled scene reacts to language
            // and orientation changes.
            CommonResourceManager.Instance.ChangeLanguage += OnChangeLanguage;
            GameDataManager.ChangeScreenOrientaion += OnChangeScreenOrientation;
        }

        /// <summary>
        /// Raises the disable event.
        /// </summary>
        void OnDisable()
        {
            CommonResourceManager.Instance.ChangeLanguage -= OnChangeLanguage;
            GameDataManager.ChangeScreenOrientaion -= OnChangeScreenOrientation;
        }

        private void OnApplicationPause(bool isPause)
        {
            // Pausing the app stops the TimeManager timer and resuming starts it again; both are
            // skipped when no TimeManager instance exists.
            if (isPause)
            {
                if (TimeManager.Instance != null)
                {
                    TimeManager.Instance.SetDisableTimer();
                }
            }
            else
            {
                if (TimeManager.Instance != null)
                {
                    TimeManager.Instance.SetEnableTimer();
                }
            }
        }


        /// <summary>
        /// Raises the change language event.
        /// </summary>
        private void OnChangeLanguage()
        {
            // Re-reads and re-parses the file at GetScenarioPath and restarts from the saved
            // action_index, so the line on screen is played again from the new file.
            string readData = System.IO.File.ReadAllText(m_pGameData.GetScenarioPath());
            AdventureData newAdventureData = new AdventureData();
            newAdventureData.script = readData;
            if (newAdventureData == null)
            {
                Debug.LogWarning("adventure data is null...");
                return;
            }
            m_pCurAdventureData = newAdventureData;
            m_pCurAdventureData.ScriptConvert_NewFormat();
            m_sCurAction = m_pGameData.action_index;

            // Same clamp as in INIT: an index past the end is pulled back to the entry count.
            if (m_sCurAction > m_pCurAdventureData.ScriptDatas.Count)
            {
                m_sCurAction = m_pCurAdventureData.ScriptDatas.Count;
            }

            // Plays the entry at the restored index with normal typing, not all at once.
            playTalk(false);
            TextControllerCom.FontChange();
        }

        
        /// <summary>
        /// Raises the change screen orientation event.
        /// </summary>
        private void OnChangeScreenOrientation()
        {
            if (GameDataManager.GameDatas == null)
            {
                return;
            }

            // Each Vector4 packs two positions, x,y for portrait and z,w for landscape.
            // CharaImgCtrls needs at least three entries: index 0 takes the center slot, 1 the
            // left and 2 the right, and the parent transform is the one moved.
            Vector4 vCenter = WowSystemManager.Instance.CharaCenterPosition;
            Vector4 vLeft = WowSystemManager.Instance.CharaLeftPosition;
            Vector4 vRight = WowSystemManager.Instance.CharaRightPosition;

            if (GameDataManager.GameDatas.screen_portrait)
            {
                CharaImgCtrls[0].transform.parent.transform.localPosition = new Vector2(vCenter.x, vCenter.y);
                CharaImgCtrls[1].transform.parent.transform.localPosition = new Vector2(vLeft.x, vLeft.y);
                CharaImgCtrls[2].transform.parent.transform.localPosition = new Vector2(vRight.x, vRight.y);
            }
            else if (!GameDataManager.GameDatas.screen_portrait)
            {
                CharaImgCtrls[0].transform.parent.transform.localPosition = new Vector2(vCenter.z, vCenter.w);
                CharaImgCtrls[1].transform.parent.transform.localPosition = new Vector2(vLeft.z, vLeft.w);
                CharaImgCtrls[2].transform.parent.transform.localPosition = new Vector2(vRight.z, vRight.w);
            }
        }


		//起動前
		void Awake()
		{
			//ゲームデータが入っていない状態でプレイしたらホーム画面に強制遷移
			if(GameDataManager.GameDatas == null)
			{
				// With no game data nothing else is set up; the home scene is loaded and the rest
				// of Awake is skipped.
				Debug.Log("game data manager is null.");
				Application.LoadLevel("home");
				return;
			}
			//ゲーム管理者受け取り
			m_pGameData = GameDataManager.GameDatas;

			//ポップアップ管理者を起動
			PopupControllerCom.Initialize(null);

			//シーン状態の初期化
			m_eSeq = Squence.INIT;

			//テキスト制御の管理者を初期化
			TextControllerCom.Initialize(this);

			//台詞を全部読んだよイベントを読み込む
			TextControllerCom.TextActionFnish += OnFinishTextAction;

				//選択肢表示パネルを非表示
			ArrowMarkObj.SetActive(false);
			AutoMarkObj.SetActive(false);
			SelectWindowCtrlCom.gameObject.SetActive(false);
			m_bIsSelectWindow = false;
			
			// The transition material starts with _Cutoff at 0; loadBgTexture later raises it to 1
			// or 0.1 and Update moves it down and back up.
			TransformScreenMt.mainTexture = CommonResourceManager.GetTexture("resource/texture/adventure/transform_screen.png");
			TransformScreenMt.SetFloat("_Cutoff" , 0);
			
			SoundMngCom.Initialize();

			// 初エピソードを終えていなく、プリンセス コレクションが未開放だったら
			if (!m_pGameData.read_prologue && m_pGameData.route_version_up_list.Contains("2"))
			{
				// 事前にアセットバンドルをロードしておく
				AdditionalResourceLoader.Instance.Load("2", true);
			}

			// The effect controller reports its end through AnimEnd to OnNextStoryEffectEnd; it
			// starts inactive.
			NextStoryEffectCtrlCom.AnimEnd = OnNextStoryEffectEnd;
			NextStoryEffectCtrlCom.gameObject.SetActive(false);

			// The flag is read now and again on every ChangeMode event, so OnGUI and the debug
			// logs follow mode switches at run time.
			m_bIsDebug = WowSystemManager.GetDebugFlag(WowSystemManager.FlagType.ADVENTURE);
			WowSystemManager.Instance.ChangeMode += delegate 
			{
				m_bIsDebug = WowSystemManager.GetDebugFlag(WowSystemManager.FlagType.ADVENTURE);
			};

			// When TextWindowAnchorFit is on, the text window's left, right and bottom anchor
			// offsets are zeroed.
			if (WowSystemManager.Instance.TextWindowAnchorFit)
			{
				TextWindowWidget.leftAnchor.absolute = 0;
				TextWindowWidget.rightAnchor.absolute = 0;
				TextWindowWidget.bottomAnchor.absolute = 0;
			}

			// Called once here so the characters sit at the positions for the current orientation
			// before any orientation event arrives.
			OnChangeScreenOrientation();


			// Only with Tapjoy on: both placements are created, content is requested only if
			// already connected, and the read threshold and display percentage come from the app
			// section of the start-up JSON, with defaults 5 and 50.
			if (GameDataManager.TapjoyFlag)
			{
				m_pTJChapterEnd = TapjoyUnity.TJPlacement.CreatePlacement("ChapterEnd");
				m_pTJNowAdventureRead = TapjoyUnity.TJPlacement.CreatePlacement("NowAdventureRead");
				m_sTapJoyReadCount = 0;

				if(TapjoyUnity.Tapjoy.IsConnected)
				{
					m_pTJChapterEnd.RequestContent();
					m_pTJNowAdventureRead.RequestContent();
				}
					
				JSONObject json = GameDataManager.start_up_json["app"];
				if(json.HasField("int_tapjoy_read_count_android"))
				{
					// The value is parsed from the field's string form with int.Parse.
					m_sTapJoyReadCountMax = int.Parse(json["int_tapjoy_read_count_android"].str);
				}
				else
				{
					m_sTapJoyReadCountMax = 5;
				}

				if(json.HasField("int_tapjoy_read_display_percent_android"))
				{
					m_sTapJoyDisplayPercent = int.Parse(json["int_tapjoy_read_display_percent_android"].str);
				}
				else
				{
					m_sTapJoyDisplayPercent = 50;
				}
			}
		}
		

        /// <summary>
		/// Update this instance.
		/// </summary>
		void Update() 
		{
            // TimeManager is advanced every frame before anything else, including while a fade
            // runs.
            TimeManager.Instance.UpdateTime();

            m_fTime = Time.deltaTime;

            //背景チェンジだよー
			if(m_bBgChange && m_bBgLoadEnd)
			{
				//マテリアルから情報を持ってくる
				float f_value = TransformScreenMt.GetFloat("_Cutoff");

				//リバースモード
				if(m_bBgChangeReverce)
				{
					//fTimeは1コマが何秒かを計算しているから、　秒×動かしたい量
					f_value += m_fTime * 1.5f;
				}else
				{
					//0になったら、リバースモードに突入
					//リバースモードになると、背景差し替え！
					f_value -= m_fTime * 1.5f;
					// Falling at 1.5 per second, a start of 1 reaches 0 after about 0.67 s, and a
					// start of 0.1 after about 0.07 s. At 0 the next background is swapped in and
					// the value climbs back to 1 in another 0.67 s or so.
					if(f_value <= 0)
					{
						m_bBgChangeReverce = true;
						f_value = 0;
						BackgourndTex.mainTexture = m_pNextBgImage;
                        if (m_pNextBgImage != null)
                        {
                            BackgourndTex.width = m_pNextBgImage.width;
                            BackgourndTex.height = m_pNextBgImage.height;
                        }

                        // Frees assets that are no longer referenced, right after the texture is
                        // replaced.
                        Resources.UnloadUnusedAssets();
					}
				}
				
				//マテリアルをセット
				TransformScreenMt.SetFloat("_Cutoff" , f_value);

				//リバースモードで１ならマテリアルを初期化
				if(m_bBgChangeReverce && f_value >= 1)
				{
					// Fade complete: all three flags are reset so the next loadBgTexture starts
					// from a clean state and Update resumes the sequence.
					m_bBgChange = false;
					m_bBgChangeReverce = false;
					m_bBgLoadEnd = false;

				}
				// While the fade runs nothing below executes: shake handling, the sequence and
				// touch handling all wait.
				return;
			}else if(m_bBgChange)
			{
				// Load still pending: Update stalls here as well, so the scenario cannot advance
				// until OnLoadEndBackgournd sets m_bBgLoadEnd.
				return;
			}


            // アニメ同時再生の仕様変更対応
			if (m_bShakeTextField)
			{
				// Shakes are one-frame pulses. The reset comes before the set, so a bool raised
				// this frame stays true on the animator until the next Update clears it.
				TextFieldAnim.SetBool("DoShake", false);
                m_bShakeTextField = false;
			}

            if (m_bShakeScreen)
            {
                CameraAnim.SetBool("DoShakeH", false);
                m_bShakeScreen = false;
            }

            // SHAKE_TEXT_FIELD and SHAKE_SCREEN are request flags set from outside this method;
            // they are consumed here.
            if (SHAKE_TEXT_FIELD)
            {
                SHAKE_TEXT_FIELD = false;
                TextFieldAnim.SetBool("DoShake", true);
                m_bShakeTextField = true;
            }

            if (SHAKE_SCREEN)
            {
                SHAKE_SCREEN = false;
                CameraAnim.SetBool("DoShakeH", true);
                m_bShakeScreen = true;
            }


            switch (m_eSeq)
            {
                //////////////////////////////////////////////////
                //初期化
                case Squence.INIT:
                    // m_bInit makes INIT read the file once each time the state is entered;
                    // GoScenarioData handling and OnTransEffectCenter clear it to load again.
                    if (!m_bInit)
                    {
                        m_bInit = true;
                        if (m_bIsDebug)
                        {
                            UnityEngine.Debug.Log("INIT");
                        }
                        string s_path = m_pGameData.GetScenarioPath();
                        string s_readData = string.Empty;
                        
                        // A missing file opens a message popup whose callback, OnRouteEnd, returns
                        // to Home. m_bInit stays true, so the read is not retried meanwhile.
                        if (System.IO.File.Exists(s_path))
                        {
                            s_readData = System.IO.File.ReadAllText(s_path);
                        }
                        else
                        {
                            Hashtable param = new Hashtable();
                            param.Add("message_text", string.Format("There is no scenario {0}.", m_pGameData.scenario_index));
                            PopupController.CallPopup(PopupController.ePopup.MessagePopup, param, OnRouteEnd);
                            break;
                        }

                        AdventureData newAdventureData = new AdventureData();
                        newAdventureData.script = s_readData;
                        if (newAdventureData == null)
                        {
                            Debug.LogWarning("adventure data is null...");
                            break;
                        }
                        m_pCurAdventureData = newAdventureData;
                        m_pCurAdventureData.ScriptConvert_NewFormat();
                        // m_sTalkNum is set only here and is the bound that playTalk checks before
                        // reading an entry.
                        m_sTalkNum = m_pCurAdventureData.ScriptDatas.Count;
                        
                        m_sCurAction = m_pGameData.action_index;
                        // Example: action_index 120 with 100 entries becomes 100, one past the
                        // last index.
                        if (m_sCurAction > m_pCurAdventureData.ScriptDatas.Count)
                        {
                            m_sCurAction = m_pCurAdventureData.ScriptDatas.Count;
                        }


                        // Only on the scene's first INIT, this restores the saved background with
                        // a short fade starting at 0.1, restarts the saved BGM and asks the server
                        // for share and invite rewards. Later scenario changes in the same scene
                        // skip this block.
                        if (!m_bFirstLoad)
                        {
                            m_bFirstLoad = true;
                            loadBgTexture(m_pGameData.prev_bg_file_name, false);
                            if (m_pGameData.prev_bgm_file_name != string.Empty)
                            {
                                SoundManager.Instance.PlayBgm(m_pGameData.prev_bgm_file_name);
                            }

                            GameObject share_check_obj = new GameObject("share check");
                            ServerRequest share_check = share_check_obj.AddComponent<ServerRequest>();
                            share_check.ApiCallback += OnServerRequestCallback;
                            // Each request lives on its own GameObject and reports back to
                            // OnServerRequestCallback.
                            share_check.SetParam(ServerRequest.eApi.share_show, new WWWForm(), true, true, false, false, 0);

                            if (GameDataManager.InviteFlag)
                            {
                                GameObject invite_check_obj = new GameObject("invite check");
                                ServerRequest invite_check = invite_check_obj.AddComponent<ServerRequest>();
                                invite_check.ApiCallback += OnServerRequestCallback;
                                invite_check.SetParam(ServerRequest.eApi.invite_show, new WWWForm(), true, true, false, false, 0);
                            }
                        }
                        // Plays the entry at the restored index; if it is a command rather than
                        // text, m_bSKip lets DO go on to the next entry without a touch.
                        playTalk(false);

                        // INIT + 1 is DO.
                        m_eSeq = Squence.INIT + 1;
                    }
                    break;
                ///////////////////////////////////////////////////

                ///////////////////////////////////////////////////
                //台詞送り
                case Squence.DO:
                    if (DEBUG_SKIP)
                    {
                        TouchScreenCtrlCom.IsTouch = true;
                    }

                    // m_fPlayVoiceTimer counts down here every frame and is checked further down
                    // before the next entry is played.
                    m_fPlayVoiceTimer -= m_fTime;
                    // In auto mode the countdown armed by OnFinishTextAction must reach zero
                    // before the rest of DO runs; with AutoModeNextDelay 0.5 at 60 fps that is
                    // about 30 frames.
                    if (m_bAutoMode)
                    {
                        m_fAutoModeNextTimer -= m_fTime;
                        if (m_fAutoModeNextTimer > 0)
                        {
                            break;
                        }
                    }

                    // DO waits while a choice window is open; OnClickSelectBtn clears the flag.
                    if (m_bIsSelectWindow)
                    {
                        break;
                    }

                    // While text is still typing, a touch is passed to TextControllerCom.Enter and
                    // the wait arrow stays hidden.
                    if (TextControllerCom.IsPlay)
                    {
                        if (TouchScreenCtrlCom.IsTouch)
                        {
                            TouchScreenCtrlCom.IsTouch = false;
                            TextControllerCom.Enter();
                        }
                        else if (ArrowMarkObj.activeInHierarchy)
                        {
                            ArrowMarkObj.SetActive(false);
                        }
                    }
                    else
                    {
                        // Once the text is finished, the arrow shows and DO advances on a touch or
                        // on m_bSKip, which playTalk sets after command entries.
                        if (!ArrowMarkObj.activeInHierarchy)
                        {
                            ArrowMarkObj.SetActive(true);
                        }
                        if (TouchScreenCtrlCom.IsTouch || m_bSKip)
                        {
                            // The touch is consumed even when a check below stops the advance, so
                            // a tap made during a popup or the effect is lost.
                            TouchScreenCtrlCom.IsTouch = false;
                            
                            if (PopupController.IsCurrentPopup || m_bPlayNextStoryEffect)
                            {
                                break;
                            }
                            // 次参考でスタミナ切れなら
                            if (m_pGameData.tap_stamina <= 0 && m_pGameData.route_id != "1")
                            {
                                // With no stamina left outside route 1, the out-of-stamina effect
                                // plays instead of the next entry. m_sCurAction is unchanged, so a
                                // later advance plays that same entry.
                                m_bPlayNextStoryEffect = true;
                                StartCoroutine(playNextStoryEffect());
                                m_bSKip = false;
                                break;
                            }


                            // Stamina is spent only on advances the player makes, not on command
                            // entries chained by m_bSKip; the call gets the current index and
                            // text.
                            if (!m_bSKip)
                            {
                                GameDataManager.ConsumeStamina(m_sCurAction, TextControllerCom.CurText);
                            }
                            m_bSKip = false;
                            // The voice timer can hold the advance. Both the touch and m_bSKip are
                            // already cleared, so new input is needed once the timer runs out.
                            if (m_fPlayVoiceTimer > 0)
                            {
                                break;
                            }
                            // playTalk returns false only past the last entry, and DO + 1 is EXIT.
                            if (!playTalk(false))
                            {
                                m_eSeq = Squence.DO + 1;
                                if (m_bIsDebug)
                                {
                                    UnityEngine.Debug.Log("EXIT");
                                }
                            }
                        }
                    }
                    break;
                ///////////////////////////////////////////////////
                  
                ///////////////////////////////////////////////////
                //おしまい
                case Squence.EXIT:
                    // At the end of the script, a touch or auto mode hands over to
                    // OnTransEffectCenter, which loads the next scenario or the home scene.
                    if (TouchScreenCtrlCom.IsTouch || m_bAutoMode)
                    {
                        TouchScreenCtrlCom.IsTouch = false;
                        if (ArrowMarkObj.activeInHierarchy)
                        {
                            ArrowMarkObj.SetActive(false);
                        }
                        OnTransEffectCenter();
                    }
                    break;
                ///////////////////////////////////////////////////
            }
		}



        
        /// <summary>
        /// Plays the next story effect.
        /// </summary>
        /// <returns>The next story effect.</returns>
        private IEnumerator playNextStoryEffect()
        {
            
			// After half a second, the loop scans forward from m_sCurAction and collects up to
			// three TextData lines and two CharaData entries that have an animation name, stopping
			// once both are full. For entries text, chara, text, text it fills all three texts and
			// one chara name, and the other chara slot stays empty.
			yield return new WaitForSeconds(0.5f);
            int sTextIndex = 0;
            int sCharaTexIndex = 0;
            string[] texts = new string[] { string.Empty, string.Empty, string.Empty };
            string[] charaFileNames = new string[] { string.Empty, string.Empty };

			//続きのテキストとキャラを取得
            for (int i = m_sCurAction; i < m_pCurAdventureData.ScriptDatas.Count; ++i)
            {
                if (sTextIndex == 3 && sCharaTexIndex == 2)
                {
                    break;
                }

                if (sTextIndex < 3)
                {
                    TextData textData = m_pCurAdventureData.ScriptDatas[i] as TextData;
                    if (textData != null)
                    {
                        texts[sTextIndex] = textData.text;
                        
						// %first_name% and %last_name% placeholders are replaced with the user's
						// names from game data.
						if (texts[sTextIndex].IndexOf("%first_name%") != -1)
                        {
                            texts[sTextIndex] = texts[sTextIndex].Replace("%first_name%", GameDataManager.GameDatas.user_first_name);
                        }

                        if (texts[sTextIndex].IndexOf("%last_name%") != -1)
                        {
                            texts[sTextIndex] = texts[sTextIndex].Replace("%last_name%", GameDataManager.GameDatas.user_last_name);
                        }

                        ++sTextIndex;
                        continue;
                    }
                }

                if (sCharaTexIndex < 2)
                {
                    CharaData charaData = m_pCurAdventureData.ScriptDatas[i] as CharaData;
                    if (charaData != null && charaData.anim_name != string.Empty)
                    {
                        charaFileNames[sCharaTexIndex] = charaData.anim_name;
                        ++sCharaTexIndex;
                    }
                }
            }

            // The header, command panel and character images stay hidden during the effect;
            // OnNextStoryEffectEnd shows them again.
            CommandPnl.SetActive(false);
            HeaderContents.SetActive(false);
            foreach (CharaImgCtrl ctrl in CharaImgCtrls)
            {
                ctrl.ImgTex.enabled = false;
            }
			
			
            NextStoryEffectCtrlCom.StartEffect(charaFileNames, texts);
			
			// The effect's own BGM replaces the scene BGM; OnNextStoryEffectEnd restores the saved
			// one if a name is stored.
			SoundMngCom.PlayBgm(SoundManager.eBgm.NextStoryBgm);
		}

        
        /// <summary>
        /// テキストを再生
        /// </summary>
        /// <param name="allDisplay">フォント遅延させない</param>
        /// <param name="isBack">戻す</param>
        /// <returns>再生できたか</returns>
        private bool playTalk(bool allDisplay, bool isBack = false)
        {
            // Going back subtracts 2 because m_sCurAction already points past the entry on screen:
            // after text at index 5 it is 6, so going back plays index 4. The result is clamped at
            // 0, and the end-of-script check is skipped on this path.
            if (isBack)
            {
                m_sCurAction -= 2;
                if (m_sCurAction < 0)
                {
                    m_sCurAction = 0;
                }
            }
            else if(m_sCurAction >= m_sTalkNum)
            {
                return false;
            }


            // Dispatch is on the runtime type of the entry. Text, choices, turning points and
            // route end return early; every other entry falls through to the shared advance at the
            // bottom.
            ScriptData data = m_pCurAdventureData.ScriptDatas[m_sCurAction];

            if (m_bIsDebug)
            {
                UnityEngine.Debug.Log(data.ToString());
            }


			//テキスト用
			TextData textData = data as TextData;
			if (textData != null)
			{
				// A text entry advances by one and leaves m_bSKip false, so DO waits for a touch
				// before the next entry.
				TextControllerCom.PlayText(textData, allDisplay, TextFontSize);

				++m_sCurAction;
				++m_sTextTagCnt;

				//Tapjoy//////////////////////////////////////////////////////
				if(GameDataManager.TapjoyFlag)
				{
					// Example with a threshold of 5: texts one to five raise the counter to 5, and
					// the sixth makes it 6 > 5 and resets it to 0. With percent 50, the content
					// then shows when Random.Range(0,100) returns 0 to 49.
					m_sTapJoyReadCount+=1;
					if(m_sTapJoyReadCount > m_sTapJoyReadCountMax)
					{
						m_sTapJoyReadCount = 0;

						//表示するかどうか
						if(m_sTapJoyDisplayPercent > UnityEngine.Random.Range(0,100)
						   && m_pTJNowAdventureRead != null
						   && m_pTJNowAdventureRead.IsContentReady())
						{
							m_pTJNowAdventureRead.ShowContent();

							
							if(TapjoyUnity.Tapjoy.IsConnected)
							{
								// After a show, a new placement is created and requested so
								// content can be ready next time; while offline, the shown
								// placement is kept.
								m_pTJNowAdventureRead = TapjoyUnity.TJPlacement.CreatePlacement("NowAdventureRead");
								m_pTJNowAdventureRead.RequestContent();
							}
						}
					}
				}
				///////////////////////////////////////////////////////////////
				return true;
			}

			//背景用
            BgData bgData = data as BgData;
            if (bgData != null)
            {
                // If the file name matches the current background, there is no reload and no fade.
                if (m_pCurBgData == null || m_pCurBgData.file_name != bgData.file_name)
                {
                    m_pCurBgData = bgData;
                    // prev_bg_file_name records the background so the first INIT of a later scene
                    // can restore it.
                    m_pGameData.prev_bg_file_name = bgData.file_name;
                    loadBgTexture(bgData.file_name);
                }
            }
			else
            {
				//サウンド用
                AudioData audData = data as AudioData;
                if (audData != null)
                {
                    // Audio entries run against this scene's SoundManager.
                    audData.Execute(SoundMngCom);
                }
				else
                {
					//キャラクター表示用
                    CharaData charaData = data as CharaData;
                    if (charaData != null)
                    {
                        // Character entries act on the three image controllers and their
                        // animators.
                        charaData.Execute(CharaImgCtrls, CharaAnimatorComs);
                    }
					else
                    {
						//選肢肢
                        SelectData selectData = data as SelectData;
                        if (selectData != null)
                        {
                            // A choice pauses DO through m_bIsSelectWindow and shows its prompt
                            // text. m_sCurAction is advanced so OnClickSelectBtn finds the
                            // SelectData at m_sCurAction - 1.
                            m_bIsSelectWindow = true;
                            SelectWindowCtrlCom.SetContentsData(selectData);
                            SelectWindowCtrlCom.gameObject.SetActive(true);

                            TextControllerCom.PlayText(selectData.GetTextData(), allDisplay, TextFontSize);

                            ++m_sCurAction;
                            return true;
                        }
						else
						{
							//選肢肢２
							LoveSelectData loveSelectData = data as LoveSelectData;
							if (loveSelectData != null)
							{
								// A turning point opens the portrait or landscape popup and
								// returns without advancing; OnChoseLoveSelect then jumps to the
								// chosen label, searching forward from this entry.
								Hashtable param = new Hashtable();
								param.Add("select_data", loveSelectData);
								TurningPointPopup tp = (TurningPointPopup)PopupController.CallPopup((m_pGameData.screen_portrait ? PopupController.ePopup.TurningPointPopup_Portrait : PopupController.ePopup.TurningPointPopup_Landscape), param, null);
								tp.ChoseRoute += OnChoseLoveSelect;
								return true;
							}
						}
						
						//エフェクト指令にかかわる
                        EffectData effectData = data as EffectData;
                        if (effectData != null)
                        {
                            // Effect entries receive this TalkSystem itself.
                            effectData.Execute(this);
                        }
						else
                        {
							//アルバム開放されたお知らせ指令にかかわる
                            AlbumReleaseData albumReleaseData = data as AlbumReleaseData;
                            if (albumReleaseData != null)
                            {
                                albumReleaseData.Execute();
                            }else
							{
								NameEditData nameEditData = data as NameEditData;
								if (nameEditData != null)
								{
									nameEditData.Execute();
								}else
								{
									//シナリオ移動用
									GoScenarioData goScenarioData = data as GoScenarioData;
									if (goScenarioData != null)
									{
										// The old index is kept so it can be put back if the
										// target file is missing.
										int before = m_pGameData.scenario_index;
										m_pGameData.scenario_index = int.Parse(goScenarioData.scenario_index);
										
										string path = m_pGameData.GetScenarioPath();
										string s_readData = string.Empty;
										if (System.IO.File.Exists(path))
										{
											s_readData = System.IO.File.ReadAllText(path);
											
											AdventureData newAdventureData = new AdventureData();
											newAdventureData.script = s_readData;
											if (data == null)
											{
												UnityEngine.Debug.LogWarning("adventure data is null...");
                                                m_pGameData.scenario_index = before;
											}
											else
											{
												// On success the new script replaces the current
												// one, and its start index is saved: 0, or the
												// position go_label finds for label_name.
												m_pCurAdventureData = newAdventureData;
												m_pCurAdventureData.ScriptConvert_NewFormat();
												m_sCurAction = 0;
												
												if (goScenarioData.label_name == string.Empty)
												{
													m_pGameData.action_index = 0;
												}else
												{
													m_pGameData.action_index = go_label(goScenarioData.label_name);
												}
												
												
												// Saves the new scenario index and action_index.
												GameDataManager.SaveData();
												
												//FoxのLTV送信
												if (m_pGameData.scenario_index == 2  && WowSystemManager.Instance.FoxLtvScenario1End_Android != -1)
												{
													FoxPlugin.sendLtv(WowSystemManager.Instance.FoxLtvScenario1End_Android);
												}
												
												// Back to INIT with m_bInit cleared, so the next
												// frame parses the file again and resumes at
												// action_index; the first-load restore does not run
												// again.
												m_eSeq = Squence.INIT;
												m_bInit = false;
											}
										}
										else
										{
                                            // With the target file missing, a message is shown and
                                            // the old scenario index is restored, then the shared
                                            // advance below moves past this entry.
                                            Hashtable param = new Hashtable();
                                            param.Add("message_text", string.Format("Transition destination of the scenario {0} could not be found.", m_pGameData.scenario_index));
                                            PopupController.CallPopup(PopupController.ePopup.MessagePopup, param);
                                            m_pGameData.scenario_index = before;
                                        }
									}else
									{
										//ラベルジャンプ用
										GoLabelData goLabelData = data as GoLabelData;
										if (goLabelData != null)
										{
											// A label jump within the same script. go_label leaves
											// m_sCurAction on the label entry and the advance
											// below steps past it; if the label is absent, the
											// index ends past the end and DO moves to EXIT.
											go_label(goLabelData.label_name);
										}else
										{
											//シナリオ一冊終わり用
											RouteEndData routeEndData = data as RouteEndData;
											if (routeEndData != null)
											{
                                                // Route end shows a message whose callback,
                                                // OnRouteEnd, saves and loads Home; the index is not
                                                // advanced.
                                                Hashtable param = new Hashtable();
                                                param.Add("message_text", "next scenario\ncomming soon !!");
												PopupController.CallPopup(PopupController.ePopup.MessagePopup, param, OnRouteEnd);
												return true;
											}else
											{
												//キャラ感情用
												EmoteCharaData emoteCharaData = data as EmoteCharaData;
												if (emoteCharaData != null)
												{
													emoteCharaData.Execute(CharaImgCtrls, CharaAnimatorComs);
												}
											}
										}
									}
								}
							}
                        }
                    }
                }
            }

            // スクリプトをひとつ進める
            ++m_sCurAction;
            // m_bSKip makes DO play the next entry on the next frame with no touch and no stamina
            // cost, so runs of commands chain one per frame.
            m_bSKip = true;
            return true;
        }
		

		
		/// <summary>
		/// Raises the route end event.
		/// </summary>
		private void OnRouteEnd()
		{
			//今終わったのがプロローグだったらPrologueReadをtrueに
			if (m_pGameData.route_id == "1")
			{
				// Finishing route 1 marks the prologue as read and sends the prologue LTV value
				// when one is set (not -1).
				m_pGameData.read_prologue = true;
                if (WowSystemManager.Instance.FoxLtvPrologueEnd_Android != -1)
                {
                    FoxPlugin.sendLtv(WowSystemManager.Instance.FoxLtvPrologueEnd_Android);
                }
			}

            // Clears the saved background, BGM and three character names so the next adventure
            // starts without them, then saves and loads Home.
            m_pGameData.prev_bg_file_name = string.Empty;
            m_pGameData.prev_bgm_file_name = string.Empty;
            m_pGameData.prev_chara_file_names = new string[3];

            // 現時点のシーケンスで保存
            GameDataManager.SaveData();

            Application.LoadLevel("Home");
        }
        
		
        /// <summary>
        /// Raises the next story effect end event.
        /// </summary>
        private void OnNextStoryEffectEnd()
        {
            CommandPnl.SetActive(true);
            HeaderContents.SetActive(true);
            foreach (CharaImgCtrl ctrl in CharaImgCtrls)
            {
                ctrl.ImgTex.enabled = true;
            }

            // Clearing this flag lets DO accept advances again.
            m_bPlayNextStoryEffect = false;
            if (m_pGameData.prev_bgm_file_name != string.Empty)
            {
                SoundManager.Instance.PlayBgm(m_pGameData.prev_bgm_file_name);
            }

            // レビューポップアップを呼ぶか
            if (GameDataManager.ReviewPopupFlag)
            {
                // With the review flag set, the review popup opens with this method as its
                // callback and the flag is cleared, so the second run shows
                // EnergyDisappearedPopup.
                PopupController.CallPopup(PopupController.ePopup.ReviewPopup, null, OnNextStoryEffectEnd);
                GameDataManager.ReviewPopupFlag = false;
            }
            else
            {
                PopupController.CallPopup(PopupController.ePopup.EnergyDisappearedPopup);
            }
        }


        /// <summary>
        /// Raises the server request callback event.
        /// </summary>
        /// <param name="apiType">API type.</param>
        /// <param name="json">Json.</param>
        private void OnServerRequestCallback(ServerRequest.eApi apiType, JSONObject json)
        {
            // A null response is ignored.
            if (json == null)
            {
                return;
            }

            switch (apiType)
            {
                case ServerRequest.eApi.invite_show:
                    // Recovery is the count times the per-invite amount; 3 invites with an amount
                    // of 10 restore 30. An invite_received request is then sent and a message
                    // shows both numbers.
                    int inviteCount = (int)json["count"].n;
                    if (inviteCount > 0)
                    {
                        int recoveryEnergy = GameDataManager.InviteRecoveryEnergy * inviteCount;
                        GameDataManager.RecoveryStamina(recoveryEnergy, false);

                        GameObject invite_received_obj = new GameObject("invite received");
                        ServerRequest invite_received = invite_received_obj.AddComponent<ServerRequest>();
                        invite_received.ApiCallback += OnServerRequestCallback;
                        invite_received.SetParam(ServerRequest.eApi.invite_received, new WWWForm(), true, true, false, false, 0);

                        Hashtable param = new Hashtable();
                        param.Add("message_text", string.Format("{0}\n{1}", string.Format(CommonResourceManager.GetLabelText("label_invite_text"), inviteCount), string.Format(CommonResourceManager.GetLabelText("label_stamina_recovery"), recoveryEnergy)));
                        PopupController.CallPopup(PopupController.ePopup.MessagePopup, param);
                    }
                    break;
                case ServerRequest.eApi.share_show:
                    // Same steps as the invite case, using ShareRecoveryEnergy and share_received.
                    int shareCount = (int)json["count"].n;
                    if (shareCount > 0)
                    {
                        int recoveryEnergy = GameDataManager.ShareRecoveryEnergy * shareCount;
                        GameDataManager.RecoveryStamina(recoveryEnergy, false);

                        GameObject share_received_obj = new GameObject("share received");
                        ServerRequest share_received = share_received_obj.AddComponent<ServerRequest>();
                        share_received.ApiCallback += OnServerRequestCallback;
                        share_received.SetParam(ServerRequest.eApi.share_received, new WWWForm(), true, true, false, false, 0);

                        Hashtable param = new Hashtable();
                        param.Add("message_text", string.Format("{0}\n{1}", string.Format(CommonResourceManager.GetLabelText("label_share"), shareCount), string.Format(CommonResourceManager.GetLabelText("label_stamina_recovery"), recoveryEnergy)));
                        PopupController.CallPopup(PopupController.ePopup.MessagePopup, param);
                    }
                    break;
                // The received responses need no handling here.
                case ServerRequest.eApi.invite_received:
                    break;
                case ServerRequest.eApi.share_received:
                    break;
            }

        }

        
		/// <summary>
		/// Loads the bg texture.
		/// </summary>
		/// <param name="fileName">File name.</param>
        /// <param name="pingpong"></param>
        private void loadBgTexture(string fileName, bool pingpong = true)
        {
			//マテリアルを見て画面を切り替え
			m_bBgChange = true;
			// Sets the fade state read by Update; m_bBgLoadEnd false stalls the scenario until the
			// texture arrives.
			m_bBgLoadEnd = false;
			m_bBgChangeReverce = false;
			// pingpong starts the cutoff at 1 for a full fade; false starts at 0.1, as in the
			// first-load restore, so the swap happens almost at once.
			if (pingpong)
			{
				TransformScreenMt.SetFloat("_Cutoff", 1);
			}
			else
			{
				TransformScreenMt.SetFloat("_Cutoff", 0.1f);
			}

            // An empty name completes the load at once with no texture, so m_pNextBgImage keeps
            // whatever it held.
            if (fileName == string.Empty)
            {
                OnLoadEndBackgournd(0, null);
                return;
            }


            // A loader on a new GameObject reports to OnLoadEndBackgournd.
            GameObject obj = new GameObject("bg loader");
            ResourceLoader loader = obj.AddComponent<ResourceLoader>();
            loader.TextureLoadEnd += OnLoadEndBackgournd;
            loader.Load(ResourceLoader.eResourceType.texture, fileName);
        }


        /// <summary>
        /// Raises the chose love select event.
        /// </summary>
        /// <param name="turningpoint">Turningpoint.</param>
        /// <param name="select">Select.</param>
        private void OnChoseLoveSelect(TurningPointPopup.eTurningPoint turningpoint, Select select)
        {
			// go_label scans forward from m_sCurAction, which still points at the turning-point
			// entry.
			go_label(select.jump_label);
        }

		/// <summary>
		/// Raises the load end back gournd event.
		/// </summary>
		/// <param name="seqId">Seq id.</param>
		/// <param name="tex">Tex.</param>
		private void OnLoadEndBackgournd(int seqId, Texture2D tex)
		{
			// A null texture leaves m_pNextBgImage as it was; the flag is set either way, so the
			// fade always goes ahead.
			if (tex != null)
			{
				m_pNextBgImage = tex;
			}
			m_bBgLoadEnd = true;
		}
		
		
		
		/// <summary>
		/// Raises the finish text action event.
		/// </summary>
		private void OnFinishTextAction()
		{
			// In auto mode a finished line fakes a touch and arms the delay; DO then waits
			// AutoModeNextDelay seconds before consuming that touch.
			if (m_bAutoMode)
			{
				TouchScreenCtrlCom.IsTouch = true;
				m_fAutoModeNextTimer = AutoModeNextDelay;
			}
		}
		

		/// <summary>
		/// Raises the trans effect center event.
		/// </summary>
		private void OnTransEffectCenter()
		{
			//台詞が最後だったら
			if (m_eSeq == Squence.EXIT)
			{
				// On the route-end path m_eSeq stays past EXIT, where no case in Update runs, so
				// further touches do nothing while Home loads.
				++m_eSeq;

				if (m_bIsDebug)
				{
					UnityEngine.Debug.Log("story end...");
				}

                // next is compared with the number of scenarios listed for the route: with 5
                // listed, index 5 gives 6 > 5 and ends the route, while index 4 moves on to 5.
                JSONObject jsonScenario = GameDataManager.RouteList[m_pGameData.route_id]["scenario"];
                int next = m_pGameData.scenario_index + 1;

                if (next > jsonScenario.list.Count)
                {
					// route end
                    if (m_pGameData.route_id == "1")
                    {
						m_pGameData.read_prologue = true;
                        if (WowSystemManager.Instance.FoxLtvPrologueEnd_Android != -1)
                        {
                            FoxPlugin.sendLtv(WowSystemManager.Instance.FoxLtvPrologueEnd_Android);
                        }
                    }
                    m_pGameData.scenario_index = 1;
					m_pGameData.action_index = 0;
					m_pGameData.prev_bg_file_name = string.Empty;
					m_pGameData.prev_bgm_file_name = string.Empty;
					m_pGameData.prev_chara_file_names = new string[3];
					GameDataManager.SaveData();
                    Application.LoadLevel("Home");
                }
                else
                {
					// go next scenario
					m_pGameData.scenario_index = next;
					m_pGameData.action_index = 0;
					GameDataManager.SaveData();
					
					//２話目に進んだらFoxのLTV送信
					if (next == 2 && WowSystemManager.Instance.FoxLtvScenario1End_Android != -1)
					{
						FoxPlugin.sendLtv(WowSystemManager.Instance.FoxLtvScenario1End_Android);
					}
					
					// The next scenario starts over in this same scene through INIT.
					m_sCurAction = 0;
					m_eSeq = Squence.INIT;
					m_bInit = false;
                }
			}

			//シーンが切り替わる最後で広告動画表示しちゃいなさい
			if (m_bTJChapterEnd == false
			    && m_pTJChapterEnd != null
			    && m_pTJChapterEnd.IsContentReady())
			{
				// m_bTJChapterEnd limits the chapter-end content to one show per scene instance.
				m_bTJChapterEnd = true;
				
				m_pTJChapterEnd.ShowContent();
				
				if(TapjoyUnity.Tapjoy.IsConnected)
				{
					m_pTJChapterEnd = TapjoyUnity.TJPlacement.CreatePlacement("ChapterEnd");
					m_pTJChapterEnd.RequestContent();
				}
			}
		}


        /// <summary>
        /// Raises the trans effect end event.
        /// </summary>
        private void OnTransEffectEnd()
        {
            // Moves INIT to DO only while still in INIT; any other state is left alone.
            if (m_eSeq == Squence.INIT)
            {
                ++m_eSeq;
                if (m_bIsDebug)
                {
                    UnityEngine.Debug.Log("DO");
                }
            }
        }
        
        
        

        /// <summary>
        /// Raises the click select button event.
        /// </summary>
        /// <param name="obj">Object.</param>
        public void OnClickSelectBtn(GameObject obj)
        {
            // Expects names that start with SelectBtn followed by a 1-based number. Remove(0, 9)
            // drops the nine letters of SelectBtn, so SelectBtn2 gives 2 and choice index 1.
            string objName = obj.name;
            if (objName.IndexOf("SelectBtn") == -1)
            {
                return;
            }

            string numStr = objName.Remove(0, 9);
            int num = int.Parse(numStr);

            // playTalk already advanced past the choice, so the SelectData sits at m_sCurAction -
            // 1.
            SelectData selectData = m_pCurAdventureData.ScriptDatas[m_sCurAction - 1] as SelectData;
            string label = selectData.GetLabel(num - 1);

            go_label(label);
            SelectWindowCtrlCom.gameObject.SetActive(false);
            m_bIsSelectWindow = false;
            // Raising the touch flag lets DO act right after the jump without another tap.
            TouchScreenCtrlCom.IsTouch = true;
            // The chosen option's good-feeling value is added to the game data.
            m_pGameData.good_feeling += selectData.GetGoodFeeling(num - 1);
        }




        /// <summary>
        /// Jump to label
        /// </summary>
        /// <returns>The label.</returns>
        /// <param name="label">Label.</param>
        private int go_label(string label)
        {
            LabelData tmpData = null;
            // Forward-only linear search that moves m_sCurAction along: with m_sCurAction 4 and
            // the label at 7, it ends at 7 and returns 7. Labels before the current entry are
            // never found.
            for (int i = m_sCurAction; i < m_pCurAdventureData.ScriptDatas.Count; ++i)
            {
                ++m_sCurAction;
                tmpData = m_pCurAdventureData.ScriptDatas[i] as LabelData;
                if (tmpData != null && tmpData.label_name == label)
                {
                    --m_sCurAction;
                    return m_sCurAction;
                }
            }

            // When no label matches, m_sCurAction is left at the entry count and 0 is returned.
            return 0;
        }
    }
}
