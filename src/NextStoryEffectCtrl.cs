/*
 * Plays a one-shot "next story" transition that shows up to two character images and three text
 * lines. StartEffect configures the labels, starts async texture loads and plays the Animation.
 * OnCharaTexLoadEnd places the textures as their loads finish. Update syncs the text fill and,
 * once the animation stops, hides the object and raises AnimEnd.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NextStoryEffectCtrl : MonoBehaviour
{
	public System.Action AnimEnd;
	
	public float NextStoryLblAlphaRate = 2.0f;
	public UITexture BlackScreenTex;
	public UITexture NextTextTex;
	public UITexture SepiaScreenTex;
	
	public UITexture CharaTex1;
	public UITexture CharaTex2;
	
	public UILabel TextLbl1;
	public UILabel TextLbl2;
	public UILabel TextLbl3;

	/// <summary>
	/// Fill for the next-story text; only values in 0..1 are applied.
	/// </summary>
	public float NextFillAmount;

	public Vector2 PortraitLblScale = new Vector2(0.3f, 0.3f);

	private Animation m_pAnimation;

	private bool m_bAnimPlay;
	private AnimatorStateInfo m_pAnimInfo;

	private int m_sLoadCnt;
	private int m_sFirstSeqIndex;
	
	public bool IsPlayAnimation{get{return this.m_bAnimPlay;}}
	
	public void StartEffect(string[] charaFileNames, string[] texts)
	{
		// Only logs when already playing; the effect is set up and restarted anyway.
		if(this.m_bAnimPlay)
		{
			Debug.Log("already anim start...");
		}
		
		gameObject.SetActive(true);
		
		NextTextTex.fillAmount = 0;

		this.m_sLoadCnt = 0;
		// Records the sequence number the first load of this call is expected to get, so callbacks
		// can be matched to slots by offset.
		this.m_sFirstSeqIndex = ResourceLoader.SequenceIndex + 1;

		string str = string.Empty;

		for(int i = 0, max = charaFileNames.Length; i < max; i++)
		{
			GameObject obj = new GameObject("CharaTexLoader");
			ResourceLoader loader = obj.AddComponent<ResourceLoader>();
			loader.TextureLoadEnd += this.OnCharaTexLoadEnd;
			str = charaFileNames[i];
			// Strips the "texture/" segment from each path before handing it to ResourceLoader.
			str = str.Replace("texture/", string.Empty);
			loader.Load(ResourceLoader.eResourceType.texture, str);
		}
		
		// texts must hold at least three entries.
		TextLbl1.text = texts[0];
		TextLbl2.text = texts[1];
		TextLbl3.text = texts[2];

		TextLbl1.trueTypeFont = TextLbl2.trueTypeFont = TextLbl3.trueTypeFont = GameDataManager.GameFont;

		if(GameDataManager.GameDatas.screen_portrait)
		{
			NextTextTex.transform .localScale = this.PortraitLblScale;
			TextLbl1.transform.localScale = this.PortraitLblScale;
			TextLbl2.transform.localScale = this.PortraitLblScale;
			TextLbl3.transform.localScale = this.PortraitLblScale;

			TextLbl3.fontSize = 40;
			TextLbl3.width = 750;
			TextLbl3.effectDistance = new Vector2(2, 2);
		}
		else
		{
			NextTextTex.transform .localScale = Vector2.one;
			TextLbl1.transform.localScale = Vector2.one;
			TextLbl2.transform.localScale = Vector2.one;
			TextLbl3.transform.localScale = Vector2.one;

			TextLbl3.fontSize = 80;
			TextLbl3.width = 2374;
			TextLbl3.effectDistance = new Vector2(5, 5);
		}

		if(this.m_pAnimation == null) this.m_pAnimation = this.GetComponent<Animation>();
		this.m_pAnimation.Play();
		this.m_bAnimPlay = true;
	}

	private void OnCharaTexLoadEnd(int seqIndex, Texture2D tex)
	{
		if(tex != null)
		{
			// Offset 0 goes to CharaTex1 and offset 1 to CharaTex2. Any other offset, or a null
			// texture, is counted but not shown.
			switch (seqIndex - this.m_sFirstSeqIndex)
			{
			case 0:
				this.CharaTex1.mainTexture = tex;
				this.CharaTex1.width = tex.width;
				this.CharaTex1.height = tex.height;
				break;
			case 1:
				this.CharaTex2.mainTexture = tex;
				this.CharaTex2.width = tex.width;
				this.CharaTex2.height = tex.height;
				break;
			}
		}
		
		this.m_sLoadCnt++;
	}
	
	
	void Update()
	{
		// Values outside 0..1 leave the texture at its last fill.
		if(0 <= NextFillAmount && NextFillAmount <= 1)
		{
			NextTextTex.fillAmount = NextFillAmount;
		}
		
		// Runs once per playback: clearing m_bAnimPlay stops it from repeating, and the object is
		// hidden before AnimEnd is invoked.
		if(m_bAnimPlay && !this.m_pAnimation.isPlaying)
		{
			this.m_bAnimPlay = false;
			this.gameObject.SetActive(false);
			AnimEnd();
		}
	}

	
	
}
