/*
 * Script command that swaps a character slot to an emote animation. Execute resolves the head,
 * body and timeline file names from the startup JSON and starts three downloads. OnDataLoadEnd
 * gathers the results keyed by sequence index. After the third arrives, it hands the ordered data
 * to the target CharaImgCtrl and fires an Animator trigger.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Torsato.Adventure
{
		public class EmoteCharaData : ScriptData
		{
				/// <summary>
				/// Names from none up to MAX double as Animator trigger names.
				/// </summary>
				public enum AnimType
				{
					none = 0,
					slidein_left,
					slidein_right,
					slidein_top,
					slidein_bottom,
					slideout_left,
					slideout_right,
					slideout_top,
					slideout_bottom,
					scale_in,
					scale_out,
					shake,
					pop,
					nod,
					question_right,
					question_left,
					jump,
					double_jump,
					swing,
					MAX
				}
				
				/// <summary>
				/// Values 0 to 2 index the chara_img_ctrls and animators arrays in Execute.
				/// </summary>
				public enum TargetChara
				{
					center,
					left,
					right,
					all,
				}

				/// <summary>予め指定されたアニメーション名</summary>
				public AnimType anim_type;
				/// <summary>アニメーション対象</summary>
				public TargetChara target_chara;
				/// <summary>アセットバンドル上のアニメーション名(任意で入力)</summary>
				public string anim_name;
				/// <summary>差分b</summary>
				public string body_name;
				/// <summary>頭用のバイナリファイル名</summary>
				public string head_file_name;
				/// <summary>体用のバイナリファイル名</summary>
				public string body_file_name;
				/// <summary>タイムラインバイナリファイル名</summary>
				public string timeline_file_name;
				/// <summary>実行するタイムラインラベル名</summary>
				public string state;

				private CharaImgCtrl m_pCharaImgCtrl;
				private int m_sLoadCnt;
				private Animator m_pCharaAnimator;
				/// <summary>
				/// Downloaded blobs keyed by loader sequence index, so Values come back in index
				/// order. Adding a duplicate key throws.
				/// </summary>
				private SortedList<int, byte[]> m_pDataList;
				
				public EmoteCharaData(string anim_name, AnimType anim_type, TargetChara target_chara, string body_name, string state)
				{
					this.TypeName = typeof(EmoteCharaData);

					this.anim_name = anim_name;
					this.body_name = body_name;
					this.state = state;

					this.anim_type = anim_type;
					this.target_chara = target_chara;

					this.m_pDataList = new SortedList<int, byte[]>();
				}
				
				public void Execute(CharaImgCtrl[] chara_img_ctrls, Animator[] animators)
				{
						// The enum value is used directly as the array index for both the image
						// controller and the animator.
						int ccindex = (int)target_chara;
						// An empty anim_name makes this command do nothing.
						if(this.anim_name != string.Empty)
						{
								m_pCharaImgCtrl = chara_img_ctrls[ccindex];
								m_pCharaAnimator = animators[ccindex];
								
								JSONObject emote_srcs = GameDataManager.start_up_json["route"]["emote"];
								// Splitting on "?ver=" and keeping the first part drops a version
								// query, for example "a.bytes?ver=3" becomes "a.bytes".
								string[] extensions_rm_str = new string[]{"?ver="};
								
								// Without a matching JSON entry, the file names keep whatever they
								// held before.
								if(emote_srcs != null && emote_srcs[this.anim_name] != null)
								{
									this.head_file_name = emote_srcs[this.anim_name]["head"].str;
									this.head_file_name = this.head_file_name.Split(extensions_rm_str, System.StringSplitOptions.None)[0];
									// The body file is picked by body_name as a key inside the
									// emote entry.
									this.body_file_name = emote_srcs[this.anim_name][this.body_name].str;
									this.body_file_name = this.body_file_name.Split(extensions_rm_str, System.StringSplitOptions.None)[0];
									this.timeline_file_name = emote_srcs[this.anim_name]["timeline"].str;
									this.timeline_file_name = this.timeline_file_name.Split(extensions_rm_str, System.StringSplitOptions.None)[0];
								}
								
								GameObject obj1 = new GameObject("EmoteLoader");
								ResourceLoader loader1 = obj1.AddComponent<ResourceLoader>();
								loader1.BytesLoadEnd += OnDataLoadEnd;
								loader1.DownLoad(ResourceLoader.eResourceType.bytes, this.head_file_name);
								
								GameObject obj2 = new GameObject("EmoteLoader");
								ResourceLoader loader2 = obj2.AddComponent<ResourceLoader>();
								loader2.BytesLoadEnd += OnDataLoadEnd;
								loader2.DownLoad(ResourceLoader.eResourceType.bytes, this.body_file_name);
								
								GameObject obj3 = new GameObject("EmoteLoader");
								ResourceLoader loader3 = obj3.AddComponent<ResourceLoader>();
								loader3.BytesLoadEnd += OnDataLoadEnd;
								loader3.DownLoad(ResourceLoader.eResourceType.bytes, this.timeline_file_name);
						}
				}
				
				private void OnDataLoadEnd(int seqIndex, byte[] data)
				{
						this.m_pDataList.Add(seqIndex, data);

						// Waits for all three downloads; the first two arrivals only store their
						// data.
						if(this.m_pDataList.Count >= 3)
						{
								this.m_pCharaImgCtrl.SetEmotePlayer(new List<byte[]>(m_pDataList.Values).ToArray(), this.state);
								int ind = (int)this.anim_type;
								// Values strictly between none and MAX fire the trigger of the
								// same name. Otherwise "show" fires and the character is
								// re-centred.
								if(0 < ind && ind < (int)AnimType.MAX)
								{
										this.m_pCharaAnimator.SetTrigger(this.anim_type.ToString());
								}
								else
								{
										this.m_pCharaAnimator.SetTrigger("show");
										this.m_pCharaImgCtrl.transform.localPosition = Vector2.zero;
								}

								// Drops the references once the emote is handed over, then unloads
								// assets that are no longer referenced.
								this.m_pCharaAnimator = null;
								this.m_pCharaImgCtrl = null;
								Resources.UnloadUnusedAssets();
						}
				}
		}
}
