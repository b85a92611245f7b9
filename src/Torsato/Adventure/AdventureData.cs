/*
 * Turns a scenario source string into an ordered list of command objects and defines those command
 * types. ScriptConvert_NewFormat splits the source at each '<', reads the text up to the next '>'
 * as a tag, and tests it against a fixed chain of keywords, appending one command per recognised
 * tag. Options between a select_start or love_select_start tag and the matching end tag are
 * gathered into a single object, which is appended when the end tag arrives. AudioData, CharaData,
 * AlbumReleaseData, EffectData and NameEditData have Execute methods that act on the sound
 * manager, character image controls, animators, popups and global game data. The other types only
 * carry values for whatever plays the list. Each command takes a sequence number, counted across
 * all commands, when it is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torsato;
using Torsato.Lib;

namespace Torsato.Adventure
{
	/// <summary>
	/// シナリオデータ用クラス
	/// </summary>
	public class AdventureData
	{
		//デバッグモード
		private bool IS_DEBUG = false;

		//シナリオソース
		public string script;
		//スクリプトデータのリスト
		public List<ScriptData> ScriptDatas;
		//選択肢用の辞書
		public Dictionary<string, string> SelectDatas;

		//インスタンス化
		public AdventureData(){}

		/// <summary>
		/// シナリオソースをスクリプト型のリストに変換
		/// </summary>
		public void ScriptConvert_NewFormat()
		{
			// A new list is made on every call, so earlier results are dropped. Empty or null
			// input leaves an empty list rather than null.
			ScriptDatas = new List<ScriptData>();

			if(script == string.Empty || script == null)
			{
				Debug.Log("script is null or empty...");
				return;
			}

			//スクリプトソースをタグ区切りの文字列配列へ変換
			string new_converted = script.Replace("//", "\n");
			// The single backslash, like the "//" before it, becomes a line break. For example,
			// "text:Hi//there" produces text with "Hi" and "there" on two lines.
			new_converted = new_converted.Replace("\\", "\n");
			// Only the part of each piece between the '<' and the next '>' is read. Any text after
			// the '>' is dropped.
			string[] scenarios = new_converted.Split('<');

			int count = scenarios.Length;
			// Holds the result of each keyword search in turn; -1 means the keyword is absent.
			int index = -1;
			// Position of '>' in the current piece. It also marks a bare "text:" or "name:" tag,
			// where the '>' sits at position 5.
			int cutIndex = -1;

			// The speaker name persists across tags. It is set by name:, cleared by name_close,
			// and copied into every TextData made after that.
			string name = string.Empty;
			string text = string.Empty;

			// At most one mode is active at a time, because the start tags are only tested when
			// neither mode is set.
			bool loveSelectMode = false;
			bool selectMode = false;

			// Accumulators for the open choice block. They are created by the start tag and handed
			// to ScriptDatas by the end tag.
			SelectData selectData = null;
			LoveSelectData loveSelectData = null;
			string tag = string.Empty;

			//分割タグの数分ループ
			for(int i = 0; i < count; i++)
			{
				// For "text:Hello>rest", cutIndex is 10 and tag becomes "text:Hello".
				cutIndex = scenarios[i].IndexOf(">");
				if(cutIndex != -1)
					tag = scenarios[i].Substring(0, cutIndex);

				if(IS_DEBUG)
				{
					Debug.Log(tag);
				}

				//選択肢のスタート
				if(selectMode)
				{
					// While a choice block is open, every tag except one containing "select_end"
					// is parsed as an option. No other command is recognised until the block
					// closes.
					index = tag.IndexOf("select_end");
					if(index != -1)
					{
						selectMode = false;
						ScriptDatas.Add(selectData);
						selectData = null;             
					}
					else
					{

						// An option tag reads "value:label,key:text". For example,
						// "10:route_a,text:Yes" gives good_feeling 10, label "route_a" and text
						// "Yes". A non-numeric value makes Int32.Parse throw FormatException.
						string[] elems = tag.Split(',');
						string[] elem0 = elems[0].Split(':');
						int good_feeling = Int32.Parse(elem0[0]);
						string label = elem0[1];
						// Only the text between the first and second colon of the second field is
						// kept, so option text cannot contain a colon.
						string select_text = elems[1].Split(':')[1];

						selectData.AddSelect(good_feeling, label, select_text);
					}    
				}
				//好感度選択のスタート
				else if(loveSelectMode)
				{
					// Affection options carry no display text. A tag such as "5:route_b" gives
					// good_feeling 5 and label "route_b".
					index = tag.IndexOf("love_select_end");
					if(index != -1)
					{
						loveSelectMode = false;
						ScriptDatas.Add(loveSelectData);
						loveSelectData = null;             
					}
					else
					{
						string[] elems = tag.Split(',');
						string[] elem0 = elems[0].Split(':');
						int good_feeling = Int32.Parse(elem0[0]);
						string label = elem0[1];

						loveSelectData.AddSelect(good_feeling, label);
					}    
				}
				else
				{
					// Keywords are found anywhere in the tag, so the order of these tests decides
					// overlaps. For example, "love_select_start" is tested before "select_start",
					// "emote_chara_in" before "chara_in:", and "go_label:" before "label:".
					index = tag.IndexOf("text:");
					if(index != -1)
					{
						// A bare "text:" gives empty text. Otherwise the first five characters are
						// cut, which assumes "text:" starts the tag.
						if(cutIndex == 5)
							text = string.Empty;
						else
							text = tag.Remove(0, 5);

						// The TextData takes whatever name is current at this point in the script.
						TextData textData = new TextData(name, text);
						ScriptDatas.Add(textData);
					}
					else
					{
						index = tag.IndexOf("name:");
						if(index != -1)
						{
							// Same rule as for text: a bare "name:" clears the name, and otherwise
							// the five-character prefix is cut.
							if(cutIndex == 5)
								name = string.Empty;
							else
								name = tag.Remove(0, 5);
						}
						else
						{
							//名前ウインドウクローズ
							index = tag.IndexOf("name_close");
							if(index != -1)
							{
								name = "";
							}
							else
							{
								//テキストウインドウクローズ
								index = tag.IndexOf("text_close");
								if(index != -1)
								{
									// An empty name and empty text together stand for closing both
									// windows, which TextData.ToString reports when logging.
									TextData textData = new TextData("", "");
									ScriptDatas.Add(textData);
								}
								else
								{
									//背景イメージ設定
									index = tag.IndexOf("bg:");
									if(index != -1)
									{
										// The background transition is always fade_in_out here.
										// The file is the text between the first and second colon.
										BgData bgData = new BgData(tag.Split(':')[1], BgData.AnimType.fade_in_out);
										ScriptDatas.Add(bgData);
									}
									else
									{
										//BGM再生
										index = tag.IndexOf("bgm:");
										if(index != -1)
										{
											// Only the file in the first field is read; any
											// further fields are ignored. BGM always loops, with
											// time -1.
											string[] elems = tag.Split(',');

											string file = elems[0].Split(':')[1];

											AudioData audioData = new AudioData(file, AudioData.AudioType.bgm, AudioData.AudioState.play, true, -1);
											ScriptDatas.Add(audioData);
										}
										else
										{
											//BGM一時停止
											index = tag.IndexOf("bgm_pause");
											if(index != -1)
											{
												// Pause, restart and stop carry no file, so they
												// apply to the BGM as a whole.
												AudioData audioData = new AudioData("", AudioData.AudioType.bgm, AudioData.AudioState.pause, false, -1);
												ScriptDatas.Add(audioData);
											}
											else
											{
												//BGM一時停止から再開
												index = tag.IndexOf("bgm_restart");
												if(index != -1)
												{
													AudioData audioData = new AudioData("", AudioData.AudioType.bgm, AudioData.AudioState.restart, false, -1);
													ScriptDatas.Add(audioData);
												}
												else
												{
													//BGM停止
													index = tag.IndexOf("bgm_stop");
													if(index != -1)
													{
														AudioData audioData = new AudioData("", AudioData.AudioType.bgm, AudioData.AudioState.stop, false, -1);
														ScriptDatas.Add(audioData);
													}
													else
													{
														//SE再生
														index = tag.IndexOf("se:");
														if(index != -1)
														{
															// For "se:door,loop:1,time:500", loop is true and
															// time is 500. Loop is true only for exactly "1". If
															// a time field is present it must be numeric, or
															// Int32.Parse throws.
															string[] elems = tag.Split(',');

															string file = elems[0].Split(':')[1];
															bool loop = false;
															int time = -1;

															if(elems.Length > 1)
															{
																loop = (elems[1].Split(':')[1] == "1" ? true : false);
																if(elems.Length > 2)
																{
																	time = Int32.Parse(elems[2].Split(':')[1]);
																}
															}

															AudioData audioData = new AudioData(
																file,
																AudioData.AudioType.se,
																AudioData.AudioState.play,
																loop,
																time
															);
															ScriptDatas.Add(audioData);
														}
														else
														{
															//SE一時停止
															index = tag.IndexOf("se_pause");
															if(index != -1)
															{
																// With a file after a colon, the pause names that
																// sound effect; without one, the file name is empty.
																index = tag.IndexOf(":");
																if(index == -1)
																{
																	AudioData audioData = new AudioData("", AudioData.AudioType.se, AudioData.AudioState.pause, false, -1);
																	ScriptDatas.Add(audioData);
																}
																else
																{
																	string file = tag.Split(':')[1];
																	AudioData audioData = new AudioData(file, AudioData.AudioType.se, AudioData.AudioState.pause, false, -1);
																	ScriptDatas.Add(audioData);
																}
															}
															else
															{
																//SE一時停止から再開
																index = tag.IndexOf("se_restart");
																if(index != -1)
																{
																	// Same file-or-empty rule as se_pause.
																	index = tag.IndexOf(":");
																	if(index == -1)
																	{
																		AudioData audioData = new AudioData("", AudioData.AudioType.se, AudioData.AudioState.restart, false, -1);
																		ScriptDatas.Add(audioData);
																	}
																	else
																	{
																		string file = tag.Split(':')[1];
																		AudioData audioData = new AudioData(file, AudioData.AudioType.se, AudioData.AudioState.restart, false, -1);
																		ScriptDatas.Add(audioData);
																	} 
																}
																else
																{
																	//SE停止
																	index = tag.IndexOf("se_stop");
																	if(index != -1)
																	{
																		// Same file-or-empty rule as se_pause.
																		index = tag.IndexOf(":");
																		if(index == -1)
																		{
																			AudioData audioData = new AudioData("", AudioData.AudioType.se, AudioData.AudioState.stop, false, -1);
																			ScriptDatas.Add(audioData);
																		}
																		else
																		{
																			string file = tag.Split(':')[1];
																			AudioData audioData = new AudioData(file, AudioData.AudioType.se, AudioData.AudioState.stop, false, -1);
																			ScriptDatas.Add(audioData);
																		}
																	}
																	else
																	{
																		//ボイス再生
																		index = tag.IndexOf("voice_start:");
																		if(index != -1)
																		{
																			// Voice plays once, with no loop or time. Fields
																			// after the first are ignored.
																			string[] elems = tag.Split(',');

																			string file = elems[0].Split(':')[1];

																			AudioData audioData = new AudioData(file, AudioData.AudioType.voice, AudioData.AudioState.play, false, -1);
																			ScriptDatas.Add(audioData);
																		}
																		else
																		{
																			//キャラエモート
																			index = tag.IndexOf("emote_chara_in");
																			if(index != -1)
																			{
																				// Field 0 holds only the keyword. File, body and
																				// state at fields 1–3 are read outside any try, so a
																				// tag with fewer than four fields throws. Animation
																				// and target are optional and fall back to none and
																				// center on any parse failure.
																				string[] elems = tag.Split(',');

																				string file = elems[1].Split(':')[1];

																				string body_name = elems[2].Split(':')[1];
																				string state = elems[3].Split(':')[1];
																				EmoteCharaData.AnimType anim_type = EmoteCharaData.AnimType.none;
																				try{
																				anim_type = (EmoteCharaData.AnimType)Enum.Parse(typeof(EmoteCharaData.AnimType), elems[4].Split(':')[1]);
																				}catch{
																				}
																				EmoteCharaData.TargetChara target_chara = EmoteCharaData.TargetChara.center;
																				if(elems.Length > 5)
																				{
																					try{
																					target_chara = (EmoteCharaData.TargetChara)Enum.Parse(typeof(EmoteCharaData.TargetChara), elems[5].Split(':')[1]);
																					}catch{
																					}
																				}

																				EmoteCharaData charaData = new EmoteCharaData(file, anim_type, target_chara, body_name, state);
																				ScriptDatas.Add(charaData);
																			}
																			else
																			{
																				//キャラ再生
																				index = tag.IndexOf("chara_in:");
																				if(index != -1)
																				{
																					// For
																					// "chara_in:a.png,anim:slidein_left,target:left",
																					// the file is "a.png", the animation is slidein_left
																					// and the target is left. A bad or missing anim
																					// field leaves none.
																					string[] elems = tag.Split(',');

																					string file = elems[0].Split(':')[1];

																					CharaData.AnimType anim_type = CharaData.AnimType.none;
																					try{
																					anim_type = (CharaData.AnimType)Enum.Parse(typeof(CharaData.AnimType), elems[1].Split(':')[1]);
																					}catch{
																					}
																					CharaData.TargetChara target_chara = CharaData.TargetChara.center;
																					if(elems.Length > 2)
																					{
																						try{
																						target_chara = (CharaData.TargetChara)Enum.Parse(typeof(CharaData.TargetChara), elems[2].Split(':')[1]);
																						}catch{
																						}
																					}

																					CharaData charaData = new CharaData(file, anim_type, target_chara);
																					ScriptDatas.Add(charaData);
																				}
																				else
																				{
																					//キャラアウト
																					index = tag.IndexOf("chara_out");
																					if(index != -1)
																					{
																						// An empty file name is what CharaData.Execute
																						// treats as a hide request. A bare "chara_out" gets
																						// animation none and target all, so every character
																						// is hidden.
																						string[] elems = tag.Split(',');

																						CharaData.AnimType anim_type = CharaData.AnimType.none;
																						try{
																						anim_type = (CharaData.AnimType)Enum.Parse(typeof(CharaData.AnimType), elems[1].Split(':')[1]);
																						}catch{
																						}
																						CharaData.TargetChara target_chara = CharaData.TargetChara.all;
																						if(elems.Length > 2)
																						{
																							try{
																							target_chara = (CharaData.TargetChara)Enum.Parse(typeof(CharaData.TargetChara), elems[2].Split(':')[1]);
																							}catch{
																							}
																						}

																						CharaData charaData = new CharaData("", anim_type, target_chara);
																						ScriptDatas.Add(charaData);
																					}
																					else
																					{  
																						//好感度選択肢スタート
																						index = tag.IndexOf("love_select_start");
																						if(index != -1)
																						{
																							// The tags that follow are read as affection options
																							// until "love_select_end".
																							loveSelectMode = true; 
																							loveSelectData = new LoveSelectData();
																						}
																						else
																						{
																							//選択肢スタート
																							index = tag.IndexOf("select_start");
																							if(index != -1)
																							{
																								selectMode = true;
																								selectData = new SelectData();
																							}
																							else
																							{
																								//選択肢でシナリオジャンプ
																								index = tag.IndexOf("go_scenario:");
																								if(index != -1)
																								{
																									// For "go_scenario:3,label:intro", the scenario
																									// index is the string "3" and the label is "intro".
																									// Without a second field the label stays empty.
																									string[] elems = tag.Split(',');

																									string scenario_index = elems[0].Split(':')[1];
																									string label_name = string.Empty;

																									//ラベル名も記入されている場合
																									if(elems.Length > 1)
																									{
																										label_name = elems[1].Split(':')[1];
																									}

																									GoScenarioData goScenarioData = new GoScenarioData(scenario_index, label_name);
																									ScriptDatas.Add(goScenarioData);
																								}
																								else
																								{
																									//ラベルジャンプ
																									index = tag.IndexOf("go_label:");
																									if(index != -1)
																									{
																										// Tested before "label:" because "go_label:x" also
																										// contains "label:".
																										GoLabelData goLabelData = new GoLabelData(tag.Split(':')[1]);
																										ScriptDatas.Add(goLabelData);
																									}
																									else
																									{
																										//ラベル設定
																										index = tag.IndexOf("label:");
																										if(index != -1)
																										{
																											LabelData labelData = new LabelData(tag.Split(':')[1]);
																											ScriptDatas.Add(labelData);
																										}
																										else
																										{
																											//アルバム解放
																											index = tag.IndexOf("album:");
																											if(index != -1)
																											{
																												// The album id is the text between the first and
																												// second colon.
																												AlbumReleaseData arData = new AlbumReleaseData(tag.Split(':')[1]);
																												ScriptDatas.Add(arData);
																											}
																											else
																											{
																												//エフェクト
																												index = tag.IndexOf("effect:");
																												if(index != -1)
																												{
																													// The effect name is not checked here;
																													// EffectData.Execute parses it later.
																													EffectData effectData = new EffectData(tag.Split(':')[1]);
																													ScriptDatas.Add(effectData);                  
																												}
																												else
																												{
																													//名前入力ポップアップ表示
																													index = tag.IndexOf("name_edit");
																													if(index != -1)
																													{
																														// A tag matching none of the keywords adds nothing
																														// and is skipped without any message.
																														NameEditData nedData = new NameEditData();
																														ScriptDatas.Add(nedData);
																													} 
																													else
																													{
																														//ルート終了
																														index = tag.IndexOf("route_end");
																														if(index != -1)
																														{
																															RouteEndData redData = new RouteEndData();
																															ScriptDatas.Add(redData);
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
										}
									}
								}
							}    
						}
					}
				}
			}

			//デバッグモードの場合はログ出力
			if(IS_DEBUG)
			{
				// Debug output prints the command count and then each command's ToString.
				Debug.Log(ScriptDatas.Count);

				foreach(ScriptData data in ScriptDatas)
				{
					Debug.Log(data.ToString());
				}
			}
		}
	}

	/// <summary>
	/// スクリプトデータベースクラス
	/// </summary>
	public class ScriptData
	{
		/// <summary>
		/// Shared by every subclass and never reset, so numbering continues across conversions; the
		/// first command built gets 1.
		/// </summary>
		private static int s_sSeqNo = 0;
		private int m_sSeqNo = 0;

		/// <summary>
		/// Set to their own type by the constructors of TextData, BgData, AudioData, CharaData,
		/// LoveSelectData, LabelData, GoLabelData and GoScenarioData.
		/// </summary>
		public System.Type TypeName;

		/// <summary>
		/// Runs before each subclass constructor body, so within one conversion SeqNo follows parse
		/// order.
		/// </summary>
		public ScriptData()
		{
			s_sSeqNo++;
			m_sSeqNo = s_sSeqNo;
		}
		public int SeqNo{ get{ return m_sSeqNo; } }
	}

	/// <summary>
	/// テキストウインドウ用データクラス
	/// </summary>
	public class TextData : ScriptData
	{
		/// <summary>
		/// An empty name stands for a closed name window, and empty text for a closed text window.
		/// </summary>
		public string name;
		public string text;

		public TextData(string name, string text)
		{
			this.TypeName = typeof(TextData);
			this.name = name;
			this.text = text;
		}

		/// <summary>
		/// Besides formatting, this logs a window-close marker for each empty field.
		/// </summary>
		public override string ToString()
		{
			if (name == string.Empty) {
				Debug.Log ("name_window_close");
			}
			if (text == string.Empty) {
				Debug.Log ("text_window_close");
			}
			return string.Format("text data:name={0},text={1}", name, text);
		}
	}

	/// <summary>
	/// 背景イメージ用クラス
	/// </summary>
	public class BgData : ScriptData
	{
		/// <summary>
		/// The parser only ever uses fade_in_out; the other values come only from other callers.
		/// </summary>
		public enum AnimType
		{
			fade_in_out,
			slidin_left,
			slidein_right,
			blackout_then_show,
			whiteout_then_show
		}

		public string file_name;
		public AnimType anim_type;

		/// <summary>
		/// Paths are rewritten in order. For example, "res/texture/bg/room" first becomes
		/// "res/texture/background/room", then "res/background/room".
		/// </summary>
		public BgData(string file_name, AnimType anim_type = AnimType.fade_in_out)
		{
			this.TypeName = typeof(BgData);

			file_name = file_name.Replace("/bg/", "/background/");
			file_name = file_name.Replace("texture/", string.Empty);

			this.file_name = file_name;
			this.anim_type = anim_type;
		}

		public override string ToString()
		{
			return string.Format("bg data:file_name={0},anim_type={1}", file_name, anim_type);
		}
	}

	/// <summary>
	/// オーディオデータ用クラス
	/// </summary>
	public class AudioData : ScriptData
	{
		public enum AudioType
		{
			bgm,
			se,
			voice
		};

		public enum AudioState
		{
			play,
			pause,
			restart,
			stop
		};

		public string file_name;
		public AudioType audio_type;
		public AudioState audio_state;
		public bool loop;
		public int time;

		/// <summary>
		/// Every "audio/" is removed from the path, so "res/audio/bgm/theme" becomes
		/// "res/bgm/theme". Time defaults to -1.
		/// </summary>
		public AudioData(string file_name, AudioType audio_type, AudioState audio_state, bool loop, int time = -1)
		{
			this.TypeName = typeof(AudioData);

			file_name = file_name.Replace("audio/", string.Empty);

			this.file_name = file_name;
			this.audio_type = audio_type;
			this.audio_state = audio_state;
			this.loop = loop;
			this.time = time;
		}

		public override string ToString()
		{
			return string.Format("audio data:file_name={0},audio_type={1},audio_state={2},loop={3},time={4},", file_name, audio_type, audio_state, loop, time);
		}

		/// <summary>
		/// Dispatches on type, then state. Unsupported combinations, such as voice with pause, only
		/// log a warning.
		/// </summary>
		public void Execute(SoundManager soundMng)
		{
			//BGM操作
			switch (audio_type)
			{
				case AudioType.bgm:

					//BGM再生
					switch (audio_state)
					{
						case AudioState.play:
							soundMng.PlayBgm(file_name);
							// The last BGM is recorded in game data on play and cleared on stop;
							// pause and restart leave it unchanged.
							GameDataManager.GameDatas.prev_bgm_file_name = file_name;
							break;
						case AudioState.pause:
							soundMng.PauseBgm();
							break;
						case AudioState.restart:
							soundMng.RestartBgm();
							break;
						case AudioState.stop:
							soundMng.StopBgm();
							GameDataManager.GameDatas.prev_bgm_file_name = "";
							break;
						default:
							Debug.LogWarning("audio_state is undefind...");
							break;
					}
					break;

				case AudioType.se:
					//SE再生
					switch (audio_state)
					{
						//SE再生
						case AudioState.play:
							// The whole object is passed, so the sound manager can read file name,
							// loop and time itself.
							soundMng.PlaySe(this);
							break;

						//ポーズ
						case AudioState.pause:
							soundMng.PauseSe(this);
							break;

						//リスタート
						case AudioState.restart:
							soundMng.RestartSe(this);
							break;

						//停止
						case AudioState.stop:
							soundMng.StopSe(this);
							break;
						default:
							Debug.LogWarning("audio_state is undefind...");
							break;
					}
					break;

				case AudioType.voice:
					switch (audio_state)
					{
						case AudioState.play:
							soundMng.PlayVoice(this);
							break;

						default:
							Debug.LogWarning("audio_state is undefind...");
							break;
					}
					break;

				default:
					Debug.LogWarning("audio_type is undefind...");
					break;
			}
		}
	}

	/// <summary>
	/// キャラクター用データクラス
	/// </summary>
	public class CharaData : ScriptData
	{
		/// <summary>
		/// The value names are used directly as animator trigger names. none (0) and MAX mark the
		/// ends of the range of real animations.
		/// </summary>
		public enum AnimType
		{
			none,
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
		/// The ordinal is used as the index into the control and animator arrays: center 0, left 1,
		/// right 2, all 3.
		/// </summary>
		public enum TargetChara
		{
			center, 
			left,
			right,
			all,
		}

		public string anim_name;
		public AnimType anim_type;
		public TargetChara target_chara;

		/// <summary>
		/// These fields carry state from Execute to OnCharaTexLoadEnd and are cleared once the last
		/// texture arrives.
		/// </summary>
		private CharaImgCtrl m_pCharaImgCtrl;
		private List<Texture2D> m_pImgList;
		private int m_sLoadCnt;
		private Animator m_pCharaAnimator;

		public CharaData(string anim_name, AnimType anim_type, TargetChara target_chara)
		{
			this.TypeName = typeof(CharaData);
			this.anim_name = anim_name;
			this.anim_type = anim_type;
			this.target_chara = target_chara;
		}
		public override string ToString()
		{
			return string.Format("chara data:anim_type={0},anim_name={1}", anim_type, anim_name);
		}
		/// <summary>
		/// A non-empty anim_name loads textures and shows a character. An empty one plays an exit
		/// trigger on the target character, or on all of them.
		/// </summary>
		public void Execute(CharaImgCtrl[] chara_img_ctrls, Animator[] animators)
		{
			m_pImgList = new List<Texture2D>();
			int index = (int)target_chara;

			//キャラ変更
			if(anim_name != string.Empty)
			{
				m_pCharaImgCtrl = chara_img_ctrls[index];
				m_pCharaAnimator = animators[index];

				string[] anim_names = new string[0];

				// Rewrites the field itself, so "res/texture/chara/a.png" becomes
				// "res/animation/a.png". Running it again changes nothing further.
				anim_name = anim_name.Replace("/chara/", "/animation/");
				anim_name = anim_name.Replace("texture/", string.Empty);

				// Only a name containing ".png" is loaded. Any other name gives zero loads, so the
				// callback never runs, although the name is still recorded below.
				if(anim_name.IndexOf(".png") != -1)
				{
					anim_names = new string[]{anim_name};
				}

				// Recording the current character file per slot in game data.
				GameDataManager.GameDatas.prev_chara_file_names[index] = anim_name;
				m_sLoadCnt = anim_names.Length;

				// Each texture gets its own loader object. The callback counts m_sLoadCnt down to
				// zero.
				for (int i = 0; i < m_sLoadCnt; i++)
				{
					GameObject obj = new GameObject("CharaTexLoader");
					ResourceLoader loader = obj.AddComponent<ResourceLoader>();
					loader.TextureLoadEnd += OnCharaTexLoadEnd; 
					loader.Load(ResourceLoader.eResourceType.texture, anim_names[i]);
				}
			}
			else
			{
				int index_anim_type = (int)anim_type;
				//全てのキャラアウトの場合
				if(target_chara == TargetChara.all)
				{
					//全キャラすべて
					for(int i = 0; i < chara_img_ctrls.Length; i++)
					{
						// Any animation between none and MAX is fired by its own name. none falls
						// back to the plain "hide" trigger.
						if(0 < index_anim_type && index_anim_type < (int)AnimType.MAX)
						{
							animators[i].SetTrigger(anim_type.ToString());
						}
						else
						{
							animators[i].SetTrigger("hide");
						}

						GameDataManager.GameDatas.prev_chara_file_names[i] = "";
					}
				}
				else
				{
					m_pCharaImgCtrl = chara_img_ctrls[index];
					m_pCharaAnimator = animators[index];

					if(0 < index_anim_type && index_anim_type < (int)AnimType.MAX)
					{
						m_pCharaAnimator.SetTrigger(anim_type.ToString());
					}
					else
					{
						m_pCharaAnimator.SetTrigger("hide");
					}

					// The slot's recorded file is cleared, as it is for every slot in the all case
					// above.
					GameDataManager.GameDatas.prev_chara_file_names[index] = "";
				}
			}
		}

		/// <summary>
		/// Runs once per finished load. Textures are clamped and collected until the count reaches
		/// zero.
		/// </summary>
		private void OnCharaTexLoadEnd(int seqIndex, Texture2D tex)
		{
			tex.wrapMode = TextureWrapMode.Clamp;
			m_pImgList.Add(tex);
			m_sLoadCnt--;

			//キャラがすべて用意できた場合
			if(m_sLoadCnt <= 0){
				int index_anim_type = (int)anim_type;
				// none falls back to "show" and puts the character back at its local origin; any
				// real animation is fired by name instead.
				if(0 < index_anim_type && index_anim_type < (int)AnimType.MAX)
				{
					m_pCharaAnimator.SetTrigger(anim_type.ToString());
				}
				else
				{
					m_pCharaAnimator.SetTrigger("show");
					m_pCharaImgCtrl.transform.localPosition = Vector2.zero;
				}

				// The collected textures go to the control with 0.3f. The references are then
				// dropped so that UnloadUnusedAssets can free assets nothing else holds.
				m_pCharaImgCtrl.SetTextures(m_pImgList, 0.3f);
				m_pCharaAnimator = null;
				m_pCharaImgCtrl = null;
				m_pImgList = null;

				Resources.UnloadUnusedAssets ();
			}
		}
	}

	/// <summary>
	/// Select用の単発データ保持用クラス
	/// </summary>
	public class SelectData : ScriptData
	{
		/// <summary>
		/// Options in script order; their list positions are the indices used by GetLabel and
		/// GetGoodFeeling.
		/// </summary>
		public List<Select> select_list;

		public SelectData()
		{
			select_list = new List<Select>();
		}

		/// <summary>
		/// セレクトデータ追加
		/// </summary>
		public void AddSelect(int good_feeling, string jump_label, string select_text)
		{
			select_list.Add(new Select(good_feeling, jump_label, select_text));
		}

		/// <summary>
		/// テキストデータの取得
		/// </summary>
		public TextData GetTextData()
		{
			// Two options "Yes" and "No" give "[1] Yes\n[2] No", with the trailing newline cut
			// off.
			string texts = string.Empty;
			for(int i = 0; i < select_list.Count; i++)
			{
				texts += string.Format("[{0}] {1}\n", i+1, select_list[i].select_text);
			}

			// Needs at least one option; with none, Remove gets index -1 and throws
			// ArgumentOutOfRangeException.
			return new TextData(string.Empty, texts.Remove(texts.Length - 1, 1));
		}

		/// <summary>
		/// ラベルデータ取得
		/// </summary>
		public string GetLabel(int index)
		{
			// The index is zero-based, while the displayed option numbers start at 1.
			return select_list[index].jump_label;
		}

		public int GetGoodFeeling(int index)
		{
			return select_list[index].good_feeling;
		}

		public override string ToString()
		{
			string select_texts = "love select data:";
			foreach(Select data in select_list)
			{
				select_texts += string.Format("good_feeling={0},jump_label={1},text={2}/", data.good_feeling, data.jump_label, data.select_text);
			}
			return select_texts;
		}
	}

	/// <summary>
	/// Holds one option. LoveSelectData stores an empty select_text.
	/// </summary>
	public class Select
	{
		public int good_feeling;
		public string jump_label;
		public string select_text;

		public Select(int good_feeling, string jump_label, string select_text)
		{
			this.good_feeling = good_feeling;
			this.jump_label = jump_label;
			this.select_text = select_text;
		}
	}

	/// <summary>
	/// 好感度設定処理用クラス
	/// </summary>
	public class LoveSelectData : ScriptData
	{
		public List<Select> select_list;

		public LoveSelectData()
		{
			TypeName = typeof(LoveSelectData);
			select_list = new List<Select>();
		}

		/// <summary>
		/// セレクトデータ追加
		/// </summary>
		public void AddSelect(int good_feeling, string jump_label)
		{
			select_list.Add(new Select(good_feeling, jump_label, ""));
		}

		/// <summary>
		/// 最も値の低い選択肢を返します
		/// </summary>
		public Select GetNormalSelect()
		{
			// Returns the option with the lowest good_feeling, and the earliest one on ties; for
			// values 5, 2, 2 it returns the first 2. An empty list returns null.
			Select select = null;	

			foreach(Select data in select_list)
			{
				//最初は取り出す
				if(select == null)
				{
					select = data;
				}
				else
				{
					//値が低い方を取り出す
					if(data.good_feeling < select.good_feeling)
					{
						select = data;
					}
				}
			}	

			return select;
		}

		/// <summary>
		/// 最も値の高い選択肢を返します
		/// </summary>
		public Select GetGoodSelect()
		{
			// Returns the option with the highest good_feeling, and the earliest one on ties,
			// because the comparison is strict. An empty list returns null.
			Select select = null;	

			foreach(Select data in select_list)
			{
				//最初は取り出す
				if(select == null)
				{
					select = data;
				}
				else
				{
					//値が高い方を取り出す
					if(data.good_feeling > select.good_feeling)
					{
						select = data;
					}
				}
			}	

			return select;
		}

		public override string ToString()
		{
			string select_texts = "love select data:";
			foreach(Select data in select_list)
			{
				select_texts += string.Format("good_feeling={0},jump_label={1},text={2}/", data.good_feeling, data.jump_label, data.select_text);
			}
			return select_texts;
		}
	}

	/// <summary>
	/// ラベル指定用クラス
	/// </summary>
	public class LabelData : ScriptData
	{
		public string label_name;

		/// <summary>
		/// Marks a jump target in the command list under this name.
		/// </summary>
		public LabelData(string label_name)
		{
			this.TypeName = typeof(LabelData);
			this.label_name = label_name;
		}

		public override string ToString()
		{
			return string.Format("label data:label_name={0}", label_name);
		}
	}

	/// <summary>
	/// ラベル指定用クラス
	/// </summary>
	public class GoLabelData : ScriptData
	{
		public string label_name;

		/// <summary>
		/// Requests a jump to the LabelData with this name.
		/// </summary>
		public GoLabelData(string label_name)
		{
			TypeName = typeof(GoLabelData);
			this.label_name = label_name;
		}

		public override string ToString()
		{
			return string.Format("go label data:label_name={0}", label_name);
		}
	}

	/// <summary>
	/// シナリオジャンプ用クラス
	/// </summary>
	public class GoScenarioData : ScriptData
	{
		public string scenario_index;
		public string label_name;

		/// <summary>
		/// The scenario index stays a string as written in the tag and is not parsed here.
		/// </summary>
		public GoScenarioData(string index, string label_name)
		{
			TypeName = typeof(GoScenarioData);
			scenario_index = index;
			this.label_name = label_name;
		}

		public override string ToString()
		{
			return string.Format("go scenario data:scenario_index={0} label_name={1}", scenario_index, label_name);
		}
	}


	/// <summary>
	/// アルバム開放
	/// </summary>
	public class AlbumReleaseData : ScriptData
	{
		public string album_id;

		public AlbumReleaseData(string album_id)
		{
			this.album_id = album_id;
		}

		public override string ToString()
		{
			return string.Format("album release id = " + this.album_id);
		}

		/// <summary>
		/// Uses the cached album image when one exists; otherwise it downloads the image. Both
		/// paths end in OnLoadEndAlbumImage.
		/// </summary>
		public void Execute()
		{
			AlbumImageData album_data = null;
			Texture2D album_image = null;

			if(CommonResourceManager.AlbumDataList.ContainsKey(album_id) == true)
			{
				album_data = CommonResourceManager.AlbumDataList[album_id];
				album_image = album_data.album_image;
			}

			if(album_image == null)
			{ 
				//アルバム画像
				GameObject obj = new GameObject("album loader");
				ResourceLoader loader = obj.AddComponent<ResourceLoader>();
				loader.TextureLoadEnd += OnLoadEndAlbumImage; 

				string path = "resource/texture/album/" + album_id;
				// The extension depends on whether the first album entry's resource in the startup
				// JSON contains ".png", so every album uses the same extension.
				if(GameDataManager.start_up_json["app"]["album"][0]["resource"].str.IndexOf(".png") != -1)
				{
					path += ".png";
				}
				else
				{
					path += ".jpg";
				}

				loader.DownLoad(ResourceLoader.eResourceType.texture, path); 
			}
			else
			{
				// A cached image skips loading, and the callback is called directly with sequence
				// index 0.
				OnLoadEndAlbumImage(0, album_image);
			}
		}

		/// <summary>
		/// A null texture does nothing: no popup is shown and nothing is recorded.
		/// </summary>
		private void OnLoadEndAlbumImage(int seqIndex, Texture2D tex)
		{
			if(tex != null)
			{
				// The still-image popup appears every time the album is released, even if it was
				// released before.
				Hashtable param = new Hashtable();
				param.Add("still_image", tex);
				PopupController.CallPopup(PopupController.ePopup.StillPopup, param);

				List<string> current_album_list = GameDataManager.GameDatas.release_album_list;
				// Only the first release adds the id to game data and sends the album-open
				// request, so repeated runs make one request at most.
				if(current_album_list.Contains(album_id) == false)
				{
					GameDataManager.GameDatas.release_album_list.Add(album_id);

					GameObject obj = new GameObject("AlbumReleaseRequest");
					ServerRequest sr = obj.AddComponent<ServerRequest>();
					WWWForm param2 = new WWWForm();	
					param2.AddField("album_id", album_id);
					sr.SetParam(ServerRequest.eApi.user_album_open, param2, true, true, false, false, 0);
				}
			}
		}
	}

	public class EffectData : ScriptData
	{
		public enum AnimType
		{
			camera_h_shake,
		}

		public string effect_name;
		public EffectData(string effect_name)
		{
			this.effect_name = effect_name;
		}

		public void Execute(TalkSystem talkSys)
		{
			// Unknown names make Enum.Parse throw ArgumentException here, since no try surrounds
			// it. The only effect, camera_h_shake, sets the screen-shake flag.
			AnimType anime_type =	(AnimType)Enum.Parse(typeof(AnimType), effect_name);
			switch(anime_type)
			{
				case AnimType.camera_h_shake:
					talkSys.SHAKE_SCREEN = true;
					break;
			}
		}
	}

	/// <summary>
	/// 名前入力
	/// </summary>
	public class NameEditData : ScriptData
	{

		public NameEditData()
		{
		}

		/// <summary>
		/// Opens the name input popup with no parameters.
		/// </summary>
		public void Execute()
		{
			PopupController.CallPopup(PopupController.ePopup.NameInputPopup);
		}
	}

	/// <summary>
	/// ルート終了
	/// </summary>
	public class RouteEndData : ScriptData
	{

		/// <summary>
		/// A marker with no data, emitted for a route_end tag.
		/// </summary>
		public RouteEndData()
		{
		}
	}
}
