/*
 * Builds the partner list from a JSON array. Initialize clones a template row for each partner,
 * names it by its index, gives it the id index plus one, and shows a new mark on the row matching
 * the route number when TimeManager reports a recovery. Pressing a row parses its name back into
 * the index and passes that partner's id and JSON to MessageContentsCtrl. PartnerContent fills a
 * row's labels and starts a thumbnail download that sets the texture when it finishes.
 */
using System.Collections.Generic;

using UnityEngine;

using Torsato.Lib;
namespace Torsato.Message
{
	public class PartnerSelectView : MonoBehaviour
	{
		#region Exported_Editor_Values

		// メッセージコンテンツコントローラー
		public MessageContentsCtrl MessageContentsCtrlCom;

		// スクロールビュー
		public UIScrollView ScrollViewCom;

		// コンテンツテンプレート
		public GameObject TemplateContents;
		
		#endregion Exported_Editor_Values

		#region Private_Editor_values

		// サウンドマネージャ
		private SoundManager m_pSoundMng;

		// コンテンツリスト
		private List<PartnerContent> m_pContentList;

		#endregion Private_Editor_values

		/**
		 * 読み込み時
		 */
		void Awake()
		{
			m_pSoundMng = SoundManager.Instance;

			m_pContentList = new List<PartnerContent>();
		}

		/**
		 * 初期化
		 */
		public void Initialize(JSONObject messageData)
		{
			// 次のルート番号を取るまで現在のルート番号を取る
			int nRouteIndex = int.Parse(GameDataManager.GameDatas.route_id) - 1 ;

			// The route id minus one picks the partner to mark, with anything at or below 0 raised
			// to 1; e.g. route 4 marks partner 3, while routes 1 and 2 both mark partner 1.
			if(nRouteIndex <= 0)
			{
				nRouteIndex = 1;
			}

			// コンテンツ作成
			int nPartnerCount = messageData.list.Count;

			JSONObject partnerObj;

			GameObject contentObj = null;

			PartnerContent partnerContent = null;

			for (int i = 0; i < nPartnerCount; ++i)
			{
				partnerObj = messageData.list[i];
				
				contentObj = Instantiate (TemplateContents) as GameObject;
				
				contentObj.transform.parent = ScrollViewCom.transform;
				
				// 親から見たローカル座標でスケールを設定
				contentObj.transform.localScale = Vector2.one;
				
				// 親から見たローカル座標で位置を設定(一秒差で生成するので適当)
				contentObj.transform.localPosition = new Vector2 (-375, 450 - (i * 175));
				
				// Rows sit 175 units apart starting at Y 450, and the name holds the list index
				// that OnClickContent parses back.
				contentObj.name = i.ToString();
				
				// 表示を行う
				contentObj.SetActive (true);
				
				// コンテンツ内容のセット
				partnerContent =  new PartnerContent (contentObj, partnerObj);
				
				// リストに追加
				m_pContentList.Add (partnerContent);
				
				// パートナーIDのセット
				partnerContent.PartnerId = (i + 1);
				
				// ルート番号に一番近いパートナーで、復帰しているかどうか
				if (partnerContent.PartnerId == nRouteIndex && TimeManager.Instance.CheckTimeRecovery())
				{
					// 新しいマークを表示状態にする
					partnerContent.NewTex.enabled = true;
				}
			}

			// テンプレートは消す
			TemplateContents.SetActive (false);
		}

		/**
		 * 既読状態の再チェックを行う
		 */
		public void CheckReadState()
		{
			// Only hides new marks, once no recovery is pending; it never shows them again.
			if (false == TimeManager.Instance.CheckTimeRecovery())
			{
				foreach(PartnerContent content in m_pContentList)
				{
					content.NewTex.enabled = false;
				}
			}
		}

		/**
		 * コンテンツ押下
		 */
		public void OnClickContent(GameObject obj)
		{
			// サウンドを鳴らす
			m_pSoundMng.PlaySe(SoundManager.eSe.Decide);
			
			// パートナーIDから今回メッセージ取得
			int number = int.Parse(obj.name);
			
			// The parsed index maps back to the matching row because rows are added to
			// m_pContentList in creation order.
			MessageContentsCtrlCom.ShowMessageView(m_pContentList[number].PartnerId, m_pContentList[number].JsonData);
		}

		/**
		 * ヘッダー押下
		 */
		public void OnClickHeader()
		{
			// サウンドを鳴らす
			m_pSoundMng.PlaySe(SoundManager.eSe.Cancel);

			// スクロールビューから前のバルーンを削除する
			foreach (Transform child in ScrollViewCom.transform)
			{
				// Only active children are destroyed, so the template, deactivated at the end of
				// Initialize, survives.
				if (child.gameObject.activeInHierarchy)
				{
					Destroy(child.gameObject);
				}
			}
			
			// 閉じる
			MessageContentsCtrlCom.CloseMessageContents ();
		}

	}

	// パートナーコンテンツ
	public class PartnerContent
	{
		// 本体
		public GameObject Content;
		
		// サムネイル
		public UITexture ThumbTex;
		
		// パートナー名
		public UILabel NameLbl;
		
		// 復帰までの時間
		public UILabel TimeLbl;
		
		// 新しいマーク
		public UITexture NewTex;
		
		// パートナーID
		public int PartnerId;

		// jsonファイル
		public JSONObject JsonData;
		
		public PartnerContent(GameObject content, JSONObject pData)
		{
			// 登録
			Content = content;

			JsonData = pData;

			// 取得
			Transform temp = content.transform;
			
			ThumbTex = temp.FindChild ("Thumb").GetComponent<UITexture> ();
			
			NameLbl = temp.FindChild ("Name").GetComponent<UILabel> ();
			
			// 言語別
			NameLbl.text = pData["partner_name"][GameDataManager.GameDatas.select_lang].str;
			
			TimeLbl = temp.FindChild ("Time").GetComponent<UILabel> ();
			
			// The time label is filled with the recovery time but kept hidden.
			TimeLbl.text = TimeManager.Instance.GetRecoveryTimeStr();
			
			TimeLbl.enabled = false;
			
			NewTex = temp.FindChild ("NewMark").GetComponent<UITexture> ();
			
			NewTex.enabled = false;


			// サムネイルの取得
			string thumbUrl = pData["partner_thumb"].str;
			
			// バージョン情報が入っているので除去
			int thumbVerIndex = thumbUrl.IndexOf("?");
			
			// Everything from the first '?' on is dropped before download; e.g. a URL ending in
			// thumb.png?a=1 loads thumb.png.
			if (thumbVerIndex != -1) 
			{
				thumbUrl = thumbUrl.Substring (0, thumbVerIndex);
			}

			// Each row creates its own ThumbLoader object to run its download.
			GameObject rlObj = new GameObject("ThumbLoader");
			
			ResourceLoader resourceLoader = rlObj.AddComponent<ResourceLoader>();
			
			resourceLoader.TextureLoadEnd += OnTextureLoadEnd;

			resourceLoader.DownLoad(ResourceLoader.eResourceType.texture, thumbUrl);
		}

		void OnTextureLoadEnd(int seqId, Texture2D thumbImg)
		{
			// A failed load only logs a warning and leaves the thumbnail unchanged; otherwise the
			// texture takes the image's pixel size.
			if(null == thumbImg)
			{
				Debug.LogWarning("thumb img is null!");
				return;
			}
			
			ThumbTex.mainTexture = thumbImg;
			ThumbTex.width = thumbImg.width;
			ThumbTex.height =thumbImg.height;			
		}

	}
}
