/*
 * Plays system SE and scene BGM from inspector clip arrays indexed by enum, and scenario BGM, SE
 * and voice from files fetched through ResourceLoader. Three AudioSources are created once, and
 * scenario SE gets one more source per file name when that name is first played. m_pLoading maps
 * each source to its latest loader, and a finished load plays only if it is still the registered
 * one, so a stop, a pause or a newer load on that source cancels it. Mute is static and is applied
 * to every AudioSource under this object.
 */
using UnityEngine;
using System.Collections.Generic;
using Torsato.Adventure;

namespace Torsato.Lib
{
	/// <summary>
	/// サウンド管理.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		/// <summary>
		/// SEの種類.
		/// </summary>
		public enum eSe
		{
			/// <summary>
			/// Order must match SeClips, because PlaySe uses the enum value as the array index;
			/// inserting a member shifts every later clip.
			/// </summary>
			Decide,
			Cancel,
			Decide_01,
			Cancel_01,
			CharacterWindowOpen,
			CharacterWindowClose,
		}

		/// <summary>
		/// BGMの種類.
		/// </summary>
		public enum eBgm
		{
			NextStoryBgm,
		}

		#region メンバ変数
		/// <summary>
		/// eSe 順のSEクリップ.
		/// </summary>
		public AudioClip[] SeClips;
		/// <summary>
		/// eBgm 順のBGMクリップ.
		/// </summary>
		public AudioClip[] BgmClips;

		/// <summary>
		/// Set by the most recent Awake; Instance is null until one has run.
		/// </summary>
		private static SoundManager s_pInstance;
		private static bool s_bMute;

		private AudioSource m_pBgmSource;
		private AudioSource m_pSeSource;
		private AudioSource m_pVoiceSource;
		/// <summary>
		/// ファイル名ごとのシナリオSE.
		/// </summary>
		private Dictionary<string, AudioSource> m_pFileSeSources = new Dictionary<string, AudioSource>();
		/// <summary>
		/// 音源ごとの読み込み中のローダー (停止・一時停止で取り消す).
		/// </summary>
		private Dictionary<AudioSource, ResourceLoader> m_pLoading = new Dictionary<AudioSource, ResourceLoader>();
		#endregion

		private void Awake()
		{
			s_pInstance = this;
			Initialize();
		}

		/// <summary>
		/// 初期化: 音源を用意し、保存された音量を当てる.
		/// </summary>
		public void Initialize()
		{
			// Guards against adding a second set of sources when Initialize is called again, while
			// saved volumes and mute are still reapplied.
			if( m_pBgmSource == null ) {
				m_pBgmSource = gameObject.AddComponent<AudioSource>();
				m_pSeSource = gameObject.AddComponent<AudioSource>();
				m_pVoiceSource = gameObject.AddComponent<AudioSource>();
			}
			GameData data = GameDataManager.GameDatas;
			// Without saved data, volumes keep the AudioSource defaults and mute keeps its current
			// static value.
			if( data != null ) {
				SetBgmVolume( (float)data.bgm_volume );
				SetSeVolume( (float)data.se_volume );
				SetVoiceVolume( (float)data.voice_volume );
				s_bMute = data.sound_mute;
			}
			applyMute();
		}

		#region SE
		/// <summary>
		/// システムSEを鳴らす.
		/// </summary>
		public void PlaySe( eSe se )
		{
			// A value past the end of the clip array is ignored without sound.
			if( SeClips == null || (int)se >= SeClips.Length ) return;
			m_pSeSource.clip = SeClips[ (int)se ];
			m_pSeSource.Play();
		}

		/// <summary>
		/// シナリオのSEを鳴らす (time 秒後に止める).
		/// </summary>
		public void PlaySe( AudioData data )
		{
			AudioSource source;
			// Later calls with the same name reuse this source, so replaying a file restarts it
			// rather than layering a second copy.
			if( !m_pFileSeSources.TryGetValue( data.file_name, out source ) ) {
				source = gameObject.AddComponent<AudioSource>();
				source.volume = m_pSeSource.volume;
				source.mute = s_bMute;
				m_pFileSeSources.Add( data.file_name, source );
			}
			source.loop = data.loop;
			loadClip( data.file_name, source );
			// A time of zero or less lets the clip run until it ends or is stopped.
			if( data.time > 0 ) StartCoroutine( stopAfter( source, data.time ) );
		}

		public void PauseSe( AudioData data )
		{
			// Dropping the loader entry cancels a pending load, so the file will not start during
			// the pause; RestartSe only unpauses what was already playing.
			foreach( AudioSource s in seSources( data ) ) {
				m_pLoading.Remove( s );
				s.Pause();
			}
		}
		public void RestartSe( AudioData data )
		{
			foreach( AudioSource s in seSources( data ) ) {
				s.UnPause();
			}
		}
		public void StopSe( AudioData data )
		{
			foreach( AudioSource s in seSources( data ) ) {
				m_pLoading.Remove( s );
				s.Stop();
			}
		}

		/// <summary>
		/// データの名前のSE、名前がなければ全てのSE.
		/// </summary>
		private List<AudioSource> seSources( AudioData data )
		{
			List<AudioSource> list = new List<AudioSource>();
			foreach( KeyValuePair<string, AudioSource> pair in m_pFileSeSources ) {
				// A null or empty file_name matches every scenario SE source, so StopSe with no
				// name stops them all.
				if( string.IsNullOrEmpty( data.file_name ) || pair.Key == data.file_name ) list.Add( pair.Value );
			}
			return list;
		}

		/// <summary>
		/// 読み込んで鳴り始めてから time 秒後に止める (その間に鳴らし直していなければ).
		/// </summary>
		private System.Collections.IEnumerator stopAfter( AudioSource source, float time )
		{
			while( m_pLoading.ContainsKey( source ) ) yield return null;
			// The clip is captured only after loading ends or is cancelled; if a new file is
			// loaded on this source meanwhile, the clip differs and the stop is skipped.
			AudioClip clip = source.clip;
			yield return new WaitForSeconds( time );
			if( source.clip == clip ) source.Stop();
		}
		#endregion

		#region BGM
		/// <summary>
		/// シナリオのBGMをループ再生.
		/// </summary>
		public void PlayBgm( string fileName )
		{
			// An empty name is ignored, and the current BGM keeps playing.
			if( string.IsNullOrEmpty( fileName ) ) return;
			m_pBgmSource.loop = true;
			loadClip( fileName, m_pBgmSource );
		}

		/// <summary>
		/// シーンのBGMをループ再生.
		/// </summary>
		public void PlayBgm( eBgm bgm )
		{
			if( BgmClips == null || (int)bgm >= BgmClips.Length ) return;
			m_pBgmSource.loop = true;
			m_pBgmSource.clip = BgmClips[ (int)bgm ];
			m_pBgmSource.Play();
		}

		public void PauseBgm()
		{
			m_pLoading.Remove( m_pBgmSource );
			m_pBgmSource.Pause();
		}
		public void RestartBgm()
		{
			m_pBgmSource.UnPause();
		}
		public void StopBgm()
		{
			m_pLoading.Remove( m_pBgmSource );
			m_pBgmSource.Stop();
		}
		#endregion

		/// <summary>
		/// ボイスを再生.
		/// </summary>
		public void PlayVoice( AudioData data )
		{
			m_pVoiceSource.loop = false;
			loadClip( data.file_name, m_pVoiceSource );
		}

		/// <summary>
		/// ファイルを読み込んで再生.
		/// </summary>
		private void loadClip( string fileName, AudioSource source )
		{
			GameObject go = new GameObject( "audio loader" );
			ResourceLoader loader = go.AddComponent<ResourceLoader>();
			// Replaces any earlier loader for this source, so the older load's callback finds a
			// different loader and returns without playing.
			m_pLoading[ source ] = loader;
			loader.AudioLoadEnd += delegate( int seq, AudioClip clip ) {
				ResourceLoader pending;
				// A null clip, a destroyed source, or a load that was cancelled or superseded
				// leaves the source untouched.
				if( clip == null || source == null || !m_pLoading.TryGetValue( source, out pending ) || pending != loader ) return;
				m_pLoading.Remove( source );
				source.clip = clip;
				source.Play();
			};
			loader.Load( ResourceLoader.eResourceType.audio, fileName );
		}

		#region 音量
		public void SetBgmVolume( float volume )
		{
			m_pBgmSource.volume = volume;
		}
		public void SetSeVolume( float volume )
		{
			m_pSeSource.volume = volume;
			// File SE sources follow the SE volume too, as they copy it only at creation.
			foreach( AudioSource s in m_pFileSeSources.Values ) {
				s.volume = volume;
			}
		}
		public void SetVoiceVolume( float volume )
		{
			m_pVoiceSource.volume = volume;
		}

		private void applyMute()
		{
			// The true argument includes inactive sources; sources added later take the mute flag
			// when created.
			foreach( AudioSource s in gameObject.GetComponentsInChildren<AudioSource>( true ) ) {
				s.mute = s_bMute;
			}
		}
		#endregion

		/// <summary>
		/// インスタンス.
		/// </summary>
		public static SoundManager Instance { get { return s_pInstance; } }

		/// <summary>
		/// ミュート.
		/// </summary>
		public static bool Mute
		{
			get { return s_bMute; }
			set {
				// Stored even with no instance; a later Initialize may overwrite it from saved
				// data.
				s_bMute = value;
				if( s_pInstance != null ) s_pInstance.applyMute();
			}
		}
	}
}
