/*
 * Runs one chat exchange with a partner as a state machine advanced each frame. Initialize stores
 * the partner id and message JSON and resets to INIT. Update then parses the messages, replays the
 * saved log as balloons and, when TimeManager reports a recovery, shows the next message and waits
 * for the player's choice. The answer buttons set the chosen index that USER_SAY polls for and
 * slide the answer panel. After read and reply delays the partner answers, a reward is applied and
 * announced, and the exchange is appended to the per-partner log in GameData and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Torsato.Lib;
using Torsato.GameApp.Port;


namespace Torsato.Message
{
	public class MessageView : MonoBehaviour
	{

		#region Enumerator

		/// <summary>
		/// Steps of Update's state machine, advanced with m_eSeq++, so the member order is the run
		/// order; LOG_LOAD can jump straight to END when no message is offered.
		/// </summary>
		public enum Sequence
		{
			INIT,
			LOG_LOAD,
			PERTNER_SAY,
			USER_SAY,
			PERTNER_REPLY,
			GET_BONUS,
			SAVE_LOG,
			END,
		}

		#endregion Enumerator

		#region Constants

		#endregion Constants

		#region Exported_Editor_Values
		// パートナー名
		public UILabel PartnerNameLbl;

		// Answer文
		public UILabel[] ReplyLbls;

		// メッセージコンテンツコントローラー
		public MessageContentsCtrl MessageContentsCtrlCom;

		// スクロールビュー
		public UIScrollView ScrollViewCom;

		// パートナーの吹き出し
		public GameObject TemplatePartnerBalloon;

		// ユーザーの吹き出し
		public GameObject TemplateUserBalloon;

		// AnswerのTra
		public Transform SelectContentsTra;

		// 返信ボタンのテクスチャー
		public UITexture ReplyBtnTex;

		#endregion Exported_Editor_Values

		
		#region Private_Editor_Values

		// リード画像(既読)
		private Texture2D m_pReadImg;

		// リード画像(未読)
		private Texture2D m_pNoReadImg;

		// サウンドマネージャ
		private SoundManager m_pSoundMng;

		// シーケンス
		private Sequence m_eSeq;

		// パートナーのメッセージ
		public float DefBalloonPosY = 450.0f;	// 開始Y座標

		/// <summary>
		/// Gap added under each balloon's background height when createBalloon computes the next
		/// balloon's Y.
		/// </summary>
		public float BalloonDistance = 10.0f;	// 上下マージン

		// 既読になるまでの時間
		public float ReadTime = 2.0f;

		// 返信されるまでの時間
		public float ReplyTime = 3.0f;

		// パートナーID
		private int m_sPertnerId;

		// 開く
		private bool m_bOpen;

		// 閉じる
		private bool m_bClose;

		// 移動先Y座標
		private float m_fTargetPosY;

		// Answerを開くY座標
		public float SelectContentsOpenY = 150.0f;

		// Answerを閉じるY座標
		public float SelectContentsCloseY = -200.0f;

		// Answer移動速度
		public float MoveRate = 200.0f;

		// 現在の吹き出しのY座標
		private float m_fCurBalloonPosY;

		// 話かけたタイムスタンプ文字列
		private string m_pMessageTimeStr;

		// 返信したタイムスタンプ文字列
		private string m_pAnswerTimeStr;

		// 回答が来たタイムスタンプ文字列
		private string m_pReplyTimeStr;

		// 回答の番号
		private int m_sSelReply = -1;

		// タイマー
		private float m_fTimer;

		// メッセージを読んだフラアグ
		private bool m_bRead;

		// バルーンコントロールリスト
		private List<BalloonContent> m_pBalloonContentList;

		// メッセージデータ
		private JSONObject m_pMessageData;

		// 選択言語
		private string m_pSelectLang;

		// ゲームデータ参照用
		private GameData m_pGameData;

		// 報酬遅延時間
		public float BonusDelayTime = 3.0f;

		// パートナーメッセージリスト
		private Dictionary<int,PartnerMsgData> m_pMessageList;

		// メッセージログのリスト
		private JSONObject m_pMessageLogList;

		// 現在のメッセージ
		private PartnerMsgData m_pCurMessageData;

		// 返信済みフラグ
		private bool m_bReply;

		// 時間管理マネージャ
		private TimeManager m_pTimeMng;

		#endregion Private_Editor_Values
		
		/**
		* 初期化
		*/
		void Start()
		{
			m_pSoundMng = SoundManager.Instance;

			m_pBalloonContentList = new List<BalloonContent>();

			// The templates stay inactive so only the clones activated in createBalloon are shown,
			// and OnClickHeader relies on this by destroying only active children.
			TemplatePartnerBalloon.SetActive(false);

			TemplateUserBalloon.SetActive(false);

			m_pGameData = GameDataManager.GameDatas;

			m_pSelectLang = m_pGameData.select_lang;

			m_pMessageList = new Dictionary<int, PartnerMsgData>();

			// The saved log is a JSON object keyed by the partner id as a string, each value an
			// array of exchange records written in SAVE_LOG.
			m_pMessageLogList = new JSONObject(m_pGameData.message_log);

			m_pReadImg = CommonResourceManager.GetTexture("resource/texture/message/read_on.png");
			m_pNoReadImg = CommonResourceManager.GetTexture("resource/texture/message/read_off.png");

			m_pTimeMng = TimeManager.Instance;
		}

		/**
		* 初期化
		*/
		public void Initialize(int partnerId, JSONObject messageData)
		{
			m_sPertnerId = partnerId;

			m_pMessageData = messageData;

			// Setting INIT makes the next Update rebuild the message table and replay the log, so
			// calling Initialize again restarts the sequence for the given partner.
			m_eSeq = Sequence.INIT;
		}

		/**
		* 更新
		*/
		void Update()
		{
			// Until Initialize supplies data nothing runs, including the panel slide below.
			if (null == m_pMessageData) 
			{
				return;
			}

			switch(m_eSeq)
			{
			case Sequence.INIT:
				// パートナーネーム表示
				PartnerNameLbl.text = m_pMessageData["partner_name"][m_pSelectLang].str;

				// 選択文の表示
				JSONObject msgList = m_pMessageData["partner_messages"];

				// The table is rebuilt from scratch each INIT; a duplicate message_id within one
				// partner's data would make Add throw.
				m_pMessageList.Clear();

				PartnerMsgData msgData = null;

				foreach (var msgObj in msgList.list)
				{
					msgData = new PartnerMsgData(msgObj , m_pSelectLang);

					m_pMessageList.Add(msgData.message_id,msgData);
				}

				// 開始Y座標
				m_fCurBalloonPosY = DefBalloonPosY;

				m_sSelReply = -1;

				m_fTimer = 0.0f;

				// 未読
				m_bRead = false;
				
				m_eSeq++;
				break;

			case Sequence.LOG_LOAD:

				// Message 1 is the start when this partner has no log; otherwise the id after the
				// last logged message is used.
				int targetMsgId = 1;

				// ログをロード
				string partnerActiveId = m_sPertnerId.ToString();

				if(null != m_pMessageLogList &&
				   false == m_pMessageLogList.IsNull &&
				   m_pMessageLogList.keys.Contains(partnerActiveId)){

					JSONObject partnerMsgList = m_pMessageLogList[partnerActiveId];

					PartnerMsgData logMsgData = null;

					string timeStr = string.Empty;

					// Each log record is replayed as three balloons: the partner message, the
					// player's answer shown as already read, and the partner reply, each with its
					// stored time or an empty string when the field is absent.
					foreach(JSONObject data in partnerMsgList.list){
						logMsgData = m_pMessageList[(int)data ["message_id"].n];
					
						if(null != data["message_time"]){
							timeStr = data ["message_time"].str;
						}else{
							timeStr = string.Empty;
						}

						createBalloon(TemplatePartnerBalloon, "partner_say", logMsgData.message,timeStr);

						if(null != data["answer_time"]){
							timeStr = data ["answer_time"].str;
						}else{
							timeStr = string.Empty;
						}

						createBalloon(TemplateUserBalloon, "user_say", logMsgData.answers[(int)data["answer_id"].n].AnswerText, timeStr, m_pReadImg, m_pNoReadImg, true);

						if(null != data["reply_time"]){
							timeStr = data ["reply_time"].str;
						}else{
							timeStr = string.Empty;
						}

						createBalloon(TemplatePartnerBalloon, "partner_reply", logMsgData.answers[(int)data["answer_id"].n].ResultText, timeStr);

						// After the loop this holds the last logged id, which is then incremented;
						// e.g. a log ending with message 3 makes the target 4.
						targetMsgId = logMsgData.message_id;
					}

					// 選択したメッセージを足して新しい会話にする
					targetMsgId++;
				}

				// メッセージが行われるか
				if(TimeManager.Instance.CheckTimeRecovery()){

					// 今回のメッセージ
					if(m_pMessageList.ContainsKey(targetMsgId)){
						// A target past the last message wraps back to message 1; e.g. with
						// messages 1 to 5 and a log ending at 5, id 6 is absent so message 1 is
						// offered again.
						m_pCurMessageData = m_pMessageList[targetMsgId];
					}else{
						m_pCurMessageData = m_pMessageList[1];
					}

					// Answer表示
					ReplyLbls[0].text = m_pCurMessageData.answers[1].AnswerText;
					// Only the answers with ids 1 and 2 are shown, and OnClickReply reads the
					// answer id from the last character of the button's name, so those names must
					// end in 1 and 2.
					ReplyLbls[1].text = m_pCurMessageData.answers[2].AnswerText;
					
					m_bReply = false;

					ReplyBtnTex.color = Color.white;

					m_eSeq++;
				}else{
					// 返信不可状態にする
					m_bReply = true;

					// Without a recovery no new message is offered: the button is greyed,
					// OnClickReplyBtn ignores presses because m_bReply is set, and the sequence
					// stops at END with only the log shown.
					ReplyBtnTex.color = Color.gray;

					m_eSeq = Sequence.END;
				}

				break;

			case Sequence.PERTNER_SAY:
				// パートナーのメッセージ
				m_pMessageTimeStr = m_pTimeMng.GetRecoveryTimeStr();

				// The partner's message is stamped with TimeManager's recovery time, while the
				// answer and the reply later use the current time.
				createBalloon(TemplatePartnerBalloon, "partner_say", m_pCurMessageData.message,m_pMessageTimeStr);

				m_eSeq++;
				break;

			case Sequence.USER_SAY:
				// 回答がされたかどうか
				if (m_sSelReply != -1)
				{
					// プレイヤーのメッセージ
					m_pAnswerTimeStr = m_pTimeMng.GetNowTimeStr();

					// USER_SAY keeps waiting across frames until OnClickReply moves m_sSelReply
					// off -1; the player's balloon starts with the unread mark and the timer
					// restarts for the read delay.
					createBalloon(TemplateUserBalloon, "user_say", m_pCurMessageData.answers[m_sSelReply].AnswerText, m_pAnswerTimeStr, m_pReadImg, m_pNoReadImg);

					m_fTimer = 0.0f;

					m_eSeq++;
				}
				break;

			case Sequence.PERTNER_REPLY:

				// 時間を計る
				m_fTimer += Time.deltaTime;

				// 既読処理がされているか
				if(false == m_bRead)
				{
					// Two delays share one timer: after ReadTime seconds the newest balloon, the
					// player's answer, is marked read, then after a further ReplyTime seconds the
					// partner reply appears; with defaults 2 and 3 the reply comes about 5 seconds
					// after the answer.
					if(m_fTimer > ReadTime)
					{
						m_fTimer = 0.0f;

						// 既読処理
						m_pBalloonContentList[m_pBalloonContentList.Count - 1].Read();

						m_bRead = true;

						Debug.Log("READ !");
					}
				}
				else
				{
					// 会話の返事をする
					if(m_fTimer > ReplyTime)
					{
						// パートナーの回答
						m_pReplyTimeStr = m_pTimeMng.GetNowTimeStr();

						createBalloon(TemplatePartnerBalloon, "partner_reply", m_pCurMessageData.answers[m_sSelReply].ResultText, m_pReplyTimeStr);

						Debug.Log("REPLY !");

						m_fTimer = 0.0f;

						m_eSeq++;
					}
				}
				break;

			case Sequence.GET_BONUS:
				// 報酬を得る演出
				m_fTimer += Time.deltaTime;

				// Returning here also skips the panel slide below for this frame; the step waits
				// BonusDelayTime seconds, then further frames until no other popup is current.
				if(m_fTimer < BonusDelayTime)
				{
					return;
				}

				// 他のポップアップがないかどうか
				if(false == PopupController.IsCurrentPopup)
				{
					var hasTable = new Hashtable();

					string typeStr = string.Empty;
					
					// The reward is added directly to the GameData fields here, while writing it
					// to storage waits until SAVE_LOG.
					int val = m_pCurMessageData.answers[m_sSelReply].RewardValue;

					switch(m_pCurMessageData.answers[m_sSelReply].RewardType)
					{
					case AnswerData.eReward.energy:
						typeStr = CommonResourceManager.GetLabelText("label_get_energy");
						
						// スタミナを加算
						m_pGameData.tap_stamina += val;
						break;

					case AnswerData.eReward.good_feeling:
						typeStr = CommonResourceManager.GetLabelText("label_get_good_feeling");

						// よい感じ値を加算
						m_pGameData.good_feeling += val;
						break;
					}

					// The localized label is used as a format string with the reward value as
					// argument 0.
					hasTable.Add("message_text", string.Format(typeStr,val));

					// OnGetBonus is passed as the popup's callback, and the sequence moves to
					// SAVE_LOG on the next frame without waiting for it.
					PopupController.CallPopup(PopupController.ePopup.MessagePopup,hasTable,OnGetBonus);
					
					m_eSeq++;
				}
				break;				

			case Sequence.SAVE_LOG:
				// メッセージログ保存
				JSONObject messageArray = JSONObject.Create (JSONObject.Type.ARRAY);

				JSONObject messageData = JSONObject.Create (JSONObject.Type.OBJECT);

				// Each record holds the message and chosen answer ids plus the three time strings,
				// the same fields LOG_LOAD reads back.
				messageData.AddField ("message_id", m_pCurMessageData.message_id);
				messageData.AddField ("answer_id", m_sSelReply);
				messageData.AddField ("message_time", m_pMessageTimeStr);
				messageData.AddField ("answer_time", m_pAnswerTimeStr);
				messageData.AddField ("reply_time", m_pReplyTimeStr);

				messageArray.Add (messageData);

				string partnerKey = m_sPertnerId.ToString();

				// A missing or JSON-null log is replaced by an empty object before the partner key
				// is checked.
				if (null == m_pMessageLogList || true == m_pMessageLogList.IsNull)
				{
					m_pMessageLogList = JSONObject.Create (JSONObject.Type.OBJECT);
				}

				if (false == m_pMessageLogList.keys.Contains (partnerKey)) 
				{
					// ない場合
					m_pMessageLogList.AddField (partnerKey, messageArray);
				}
				else
				{
					// ある場合
					m_pMessageLogList[partnerKey].Add(messageData);	
				}

				// ３件以上のログを削除する
				if(m_pMessageLogList[partnerKey].Count > 3){
					// Only the latest three records per partner are kept: since one record is
					// added per exchange, adding a fourth needs just one removal of the oldest at
					// index 0.
					m_pMessageLogList[partnerKey].list.RemoveAt(0);
				}

				// ゲームデータの書き込み
				m_pGameData.message_log = m_pMessageLogList.ToString();
				
				// システムの保存
				GameDataManager.SaveData ();
				
				// 時間管理の復帰処理
				TimeManager.Instance.ResetRecoveryTime();

				// After saving and resetting the recovery time the sequence rests at END, where
				// Update only runs the panel slide.
				m_eSeq++;
				break;

			case Sequence.END:
				break;
			}

			// Answer開くのを続ける
			if (true == m_bOpen)
			{
				// The panel moves up at MoveRate units per second and is clamped once it passes
				// the target; e.g. from -200 to 150 at 200 per second takes about 1.75 seconds.
				Vector2 pos = SelectContentsTra.localPosition;

				pos.y += MoveRate * Time.deltaTime;

				// 目標位置に達したか
				if (pos.y > m_fTargetPosY)
				{
					m_bOpen = false;

					pos.y = m_fTargetPosY;
				}

				SelectContentsTra.localPosition = pos;
			}

			// Answer閉じるの続ける
			if (true == m_bClose)
			{
				// Closing mirrors opening, moving down toward the target that OnClickReply set.
				Vector2 pos = SelectContentsTra.localPosition;
				
				pos.y -= MoveRate * Time.deltaTime;
				
				// 目標位置に達したか
				if (pos.y < m_fTargetPosY)
				{
					m_bClose = false;
					
					pos.y = m_fTargetPosY;
				}
				
				SelectContentsTra.localPosition = pos;
			}

		}

		// 報酬受け取り後
		private void OnGetBonus()
		{
			// 自由会話ポップアップ表示
			var hasTable = new Hashtable();
			
			// After the reward popup a second message popup with a fixed label is shown, with no
			// callback.
			hasTable.Add("message_text", CommonResourceManager.GetLabelText("label_restaurant_more"));
			
			PopupController.CallPopup(PopupController.ePopup.MessagePopup,hasTable,null);

		}

		/**
		 * バルーンの生成
		 */
		void createBalloon (GameObject template, string objName, string message, string time, Texture2D readImg = null, Texture2D noReadImg = null, bool isRead = false)
		{
			// バルーン作成
			GameObject balloon = Instantiate (template) as GameObject;
			
			// Each balloon is cloned from a template, parented to the scroll view and placed at
			// m_fCurBalloonPosY, so balloons stack downward in creation order; after each, the
			// next Y drops by its height plus BalloonDistance, e.g. from 450 a 100-high balloon
			// leaves the next at 340.
			balloon.transform.parent = ScrollViewCom.transform;
			
			// 親から見たローカル座標でスケールを設定
			balloon.transform.localScale = Vector2.one;
			
			// 親から見たローカル座標で位置を設定(一秒差で生成するので適当)
			balloon.transform.localPosition = new Vector2 (0, m_fCurBalloonPosY);
			
			balloon.name = objName;

			// 会話にバルーンを追加
			BalloonContent balloonCon = new BalloonContent(balloon, readImg, noReadImg, isRead);
			
			// SetMessage must run before GetHeight below, since it sets the background height from
			// the printed text.
			balloonCon.SetMessage(message, time); 

			m_pBalloonContentList.Add(balloonCon);

			// 表示を行う
			balloon.SetActive (true);

			// 画面下部に達した場合リポジション
			if (m_fCurBalloonPosY < 0)
			{
				// Once the position goes below 0, a top-left content pivot is switched to bottom
				// before ResetPosition, so the view is realigned to the bottom of the content.
				if(UIWidget.Pivot.TopLeft == ScrollViewCom.contentPivot)
				{
					ScrollViewCom.contentPivot = UIWidget.Pivot.Bottom;
				}

				ScrollViewCom.ResetPosition();
			}

			// 高さを想定し座標を移動
			m_fCurBalloonPosY -= balloonCon.GetHeight() + BalloonDistance;
		}

		/**
		* 選択文ボタンが押される
		*/
		public void OnClickReplyBtn()
		{
			// Presses are ignored after an answer has been chosen, when no message is offered, and
			// while the panel is already opening.
			if(true == m_bReply)
			{
				return;
			}

			if (false == m_bOpen)
			{
				m_bOpen = true;

				m_pSoundMng.PlaySe(SoundManager.eSe.Decide);

				// 移動先
				m_fTargetPosY = SelectContentsOpenY;
			}
		}

		/**
		* 返信ボタンが押される
		*/
		public void OnClickReply(GameObject obj)
		{
			string buttonName = obj.name;

			// The answer id is the last character of the button's name, so only ids 0 to 9 can be
			// picked, and a name not ending in a digit makes int.Parse throw.
			int num = int.Parse(buttonName.Substring(buttonName.Length - 1, 1));

			// While the panel is closing further presses are ignored, and m_bReply then keeps
			// OnClickReplyBtn from reopening it.
			if (false == m_bClose)
			{
				m_bClose = true;

				m_pSoundMng.PlaySe(SoundManager.eSe.Decide);

				// 移動先
				m_fTargetPosY = SelectContentsCloseY;

				// 選択したAnswerをセット
				m_sSelReply = num;

				m_bReply = true;

				ReplyBtnTex.color = Color.gray;

			}
		}

		/// <summary>
		/// Destroys the active children of the scroll view, the cloned balloons, since the
		/// templates stay inactive, then shows the partner list.
		/// </summary>
		public void OnClickHeader()
		{
			m_pSoundMng.PlaySe(SoundManager.eSe.Cancel);

			// スクロールビューから前のバルーンを削除する
			foreach (Transform child in ScrollViewCom.transform)
			{
				if (child.gameObject.activeInHierarchy)
				{
					Destroy(child.gameObject);
				}
			}

			MessageContentsCtrlCom.ShowPartnerSelectView();
		}
	}

	/**
	 * 吹き出しの情報管理クラス
	 */ 
	public class BalloonContent
	{
		// 各種マージン,サイズ指定
		private const int PARTNER_WIDTH_MARGIN    = 55;
		/// <summary>
		/// Margins added to the label's printed size for the background; user balloons are told
		/// apart from partner balloons only by whether a read image was stored.
		/// </summary>
		private const int PARTNER_HEIGHT_MARGIN   = 40;
		private const int USER_WIDTH_MARGIN       = 90;
		private const int USER_HEIGHT_MARGIN      = 40;
		
		// 自身のボタンオブジェクト
		public GameObject Content;
		
		// Backgroundにアタッチしているテクスチャ
		public UITexture BgTex;
		
		// Messageにアタッチしているラベル
		public UILabel MessateLbl;
		
		// Timeにアタッチしているラベル
		public UILabel TimeLbl;
		
		// Readにアタッチしているテクスチャ
		public UITexture ReadTex;
		
		// Readマーク用のTexture2D
		private Texture2D m_pReadImg;
		
		/**
		 * コンストラクタ
		 */
		public BalloonContent (GameObject content, Texture2D readImg = null, Texture2D noReadImg = null, bool isRead = false){
			
			// 自身のボタンオブジェクト
			Content = content;
			
			// 各テクスチャ・ラベルのセット
			Transform temp = content.transform;
			
			// Background
			BgTex = temp.FindChild ("Bg").GetComponent<UITexture> ();
			
			// Message
			MessateLbl = temp.FindChild ("Message").GetComponent<UILabel> ();
			
			// Time
			TimeLbl = temp.FindChild ("Time").GetComponent<UILabel> ();
			
			// Read
			Transform readTemp = temp.FindChild ("Read");
			
			// Without a Read child ReadTex stays null and Read does nothing. With a null noReadImg
			// the constructor returns here before storing readImg, so such a balloon is sized as a
			// partner balloon and cannot be marked read.
			if (null != readTemp)
			{
				ReadTex = readTemp.GetComponent<UITexture>();
				
				if (null == noReadImg) 
				{
					return;
				}
				
				// isRead picks the read image directly, which LOG_LOAD uses for replayed answers.
				ReadTex.mainTexture = (true == isRead)? readImg : noReadImg;
				
			}

			// 値を保持しておく
			if (null != readImg)
			{
				m_pReadImg = readImg;
			}

		}
		
		/**
		 * メッセージのセット
		 */
		public void SetMessage(string message ,string time){
			
			// 改行文字に置き換え
			string temp = message.Replace ("<br>", "\n");
			
			// メッセージのセット
			MessateLbl.text = temp;
			
			// 背景サイズを決定
			if (null == m_pReadImg) 
			{
				// 相手のバルーン
				BgTex.width = ((int) MessateLbl.printedSize.x + PARTNER_WIDTH_MARGIN);
				// The text has its <br> markers turned into line breaks before measuring; e.g. a
				// partner message printed 200 by 60 gives a 255 by 100 background, then the width
				// is raised to the 300 minimum while the height has no minimum.
				BgTex.height = ((int) MessateLbl.printedSize.y + PARTNER_HEIGHT_MARGIN);
			}
			else
			{
				// 自分のバルーン
				BgTex.width = ((int) MessateLbl.printedSize.x + USER_WIDTH_MARGIN);
				BgTex.height = ((int) MessateLbl.printedSize.y + USER_HEIGHT_MARGIN);
			}
			
			// 最小サイズ指定
			if (BgTex.width < 300) 
			{
				BgTex.width = 300;
			}
			
			// 時間のセット
			TimeLbl.text = time;
		}
		
		/**
		 * 既読にする
		 */
		public void Read(){
			
			// 値チェック
			if (null != ReadTex && null != m_pReadImg)
			{
				// 画像を既読にする
				ReadTex.mainTexture = m_pReadImg;
				// The Read texture takes the read image's pixel size, replacing its earlier size.
				ReadTex.width = m_pReadImg.width;
				ReadTex.height = m_pReadImg.height;
			}
		}

		/**
		 * 高さの取得
		 */
		public float GetHeight(){
			// Returns the background height set by SetMessage, which createBalloon uses to space
			// the next balloon.
			return BgTex.height;
		}
	}

	// 回答情報
	internal class AnswerData
	{
		// 報酬種類
		internal enum eReward
		{
			energy,
			good_feeling
		}

		// 回答ID
		internal int AnswerId;
		
		// 報酬種類
		internal eReward RewardType;
		
		// 報酬値
		internal int RewardValue;
		
		// 回答文
		internal string AnswerText;
		
		// 返答文
		internal string ResultText;
		
		// 生成
		internal AnswerData(JSONObject data, string select_lang)
		{
			// Answer ids come from the JSON and key PartnerMsgData.answers; the reward type must
			// match an eReward name, and the reward value is read as a string and parsed with
			// int.Parse.
			AnswerId    = (int)data["answer_id"].n;

			JSONObject rewardObj = data["reward"];

			RewardType  = (eReward)Enum.Parse(typeof(eReward),rewardObj["type"].str);

			RewardValue = int.Parse(rewardObj["value"].str);

			AnswerText  = data["answer"][select_lang].str;

			ResultText  = data["result"][select_lang].str;
		}
	}
	
	// パートナーメッセージクラス
	internal class PartnerMsgData
	{
		// ID
		internal int message_id;

		// パートナーメッセージ
		internal string message;

		// 回答リスト
		internal Dictionary<int, AnswerData> answers;

		internal PartnerMsgData(JSONObject data , string select_lang)
		{
			// Texts are taken in the language selected at parse time, so a later language change
			// is not reflected until INIT runs again.
			message_id = (int)data["message_id"].n;

			message = data["message"][select_lang].str;

			JSONObject ansList = data["answers"];
			
			answers = new Dictionary<int, AnswerData>();

			AnswerData ansData = null;
			
			foreach (var ansObj in ansList.list)
			{
				ansData = new AnswerData(ansObj , select_lang);

				// A duplicate answer_id within one message makes Add throw.
				answers.Add(ansData.AnswerId,ansData);
			}
		}
	}
}
