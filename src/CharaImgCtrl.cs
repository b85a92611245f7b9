/*
 * Shows a character either as a looping sequence of textures or through an EmotePlayer, never both
 * at once. SetTextures switches to flipbook mode and SetEmotePlayer switches to emote mode. Each
 * call drops the other mode's list and flips the shared m_bIsEmote flag, which Update reads every
 * frame to decide what to drive.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaImgCtrl : MonoBehaviour
{
		public UIWidget Widget;
		public UITexture ImgTex;
		public EmotePlayer EmotePlayerCom;

		/// <summary>
		/// Frames for flipbook mode; null while in emote mode.
		/// </summary>
		private List<Texture2D> m_pImgList;
		private int m_sImgCnt;
		private float m_fTmpTime;
		private float m_fCurTimer;
		private float m_fTimeRate;
		private int m_sImgIndex;
		private bool m_bIsEmote;
		
		public void SetTextures(List<Texture2D> tex_list, float timeRate)
		{
				// Empties the previously held list before swapping in the new one, so its textures
				// are no longer referenced from here.
				if(this.m_pImgList != null) this.m_pImgList.Clear();
				this.m_pImgList = null;

				this.m_pImgList = tex_list;
				this.m_sImgCnt = tex_list.Count;
				
				if(m_sImgCnt > 0)
				{
						// The widget size comes from the first frame only; later frames reuse it.
						this.ImgTex.mainTexture = tex_list[0];
						this.ImgTex.width  = tex_list[0].width;
						this.ImgTex.height = tex_list[0].height;
				}
				
				this.m_fTimeRate = timeRate;
				this.m_sImgIndex = 0;
				this.m_bIsEmote = false;
				// Hides the emote player so only the flipbook texture is visible.
				this.EmotePlayerCom.gameObject.SetActive(false);
		}

		public void SetEmotePlayer(byte[][] datas, string state)
		{
			this.m_bIsEmote = true;
			this.EmotePlayerCom.gameObject.SetActive(true);
			this.EmotePlayerCom.LoadData(datas);
			this.EmotePlayerCom.mainTimelineLabel = state;
			if(this.m_pImgList != null) this.m_pImgList.Clear();
			this.m_pImgList = null;
		}

		private void Update()
		{
				if(m_bIsEmote)
				{
					// The emote player copies the widget's tint every frame, so fades and colour
					// changes on the widget reach the emote model.
					this.EmotePlayerCom.mainColor = this.Widget.color;
					return;
				}
				
				// An empty list leaves the texture unchanged and never advances.
				if(m_sImgCnt <= 0) return;
				
				this.m_fTmpTime = Time.deltaTime;
				this.m_fCurTimer += this.m_fTmpTime;
				
				// Resets the timer to zero instead of subtracting, so leftover time is dropped.
				// With timeRate 0.1 and 3 frames the index steps 0, 1, 2, 0.
				if(this.m_fCurTimer >= this.m_fTimeRate)
				{
						this.m_fCurTimer = 0;
						this.m_sImgIndex += 1;
						if(this.m_sImgIndex > m_sImgCnt - 1) this.m_sImgIndex = 0;
						this.ImgTex.mainTexture = this.m_pImgList[this.m_sImgIndex];
				}
		}
}
