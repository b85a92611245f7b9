/*
 * Loads textures, audio clips and raw bytes, reading a cached copy under a local root when one
 * exists and otherwise downloading from a server root and writing the result into that cache. Each
 * request takes a number from a static counter and passes it to the matching completion callback
 * so callers can pair results with requests. A group download runs a list of paths through the
 * same load coroutine one file at a time, waiting on the m_bIsLoad flag. A single load destroys
 * the loader's GameObject when finished, while a group loader is left in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceLoader : MonoBehaviour {
    public enum eResourceType {
        texture = 0,
        audio,
        bytes
    }
    /// <summary>
    /// Both roots are joined to file paths by plain concatenation and start empty: local root
    /// "/data/" and path "a/b.png" give "/data/a/b.png", so each root needs its own trailing
    /// separator.
    /// </summary>
    static string s_pLocalRootPath = string.Empty;
    public static string LocalRootPath { get { return s_pLocalRootPath; } }
    static string s_pServerRootPath = string.Empty;
    public static string ServerRootPath { get { return s_pServerRootPath; } }

    public static void SetResourcePath(string localRootPath, string serverRootPath) {
        s_pLocalRootPath = localRootPath;
        s_pServerRootPath = serverRootPath;
    }

    private static int s_sSeqId = 0;
    int m_sSeqId = 0;
    public int SeqIndex { get { return m_sSeqId; } }

    public static int SequenceIndex { get { return s_sSeqId; } }

    bool IS_DEBUG = false;

    public void DownLoad(eResourceType type, string filePath) {
        s_sSeqId++;
        m_sSeqId = s_sSeqId;
        m_eResourceType = type;
        StartCoroutine(load(filePath, s_sSeqId));
    }

    /// <summary>
    /// With returnData false, textures and audio are still downloaded and cached but the callback
    /// gets null; byte results are always passed.
    /// </summary>
    public void DownLoad(eResourceType type, List<string> filePathList, bool returnData = true, float delay = 0.0f) {
        m_bGroupDownload = true;
        m_eResourceType = type;
        s_sSeqId++;
        m_sSeqId = s_sSeqId;
        StartCoroutine(group_download(filePathList, returnData,delay));
    }

    private IEnumerator group_download(List<string> filePathList, bool returnData, float delay = 0.0f) {

        int sCnt = filePathList.Count;
        int sIndex = 0;
        // Ids start at the counter value just taken: if it is 5, three paths get 5, 6 and 7, while
        // the static counter stays at 5.
        int sSeqIndex = s_sSeqId;
        while(true) {
            // load sets m_bIsLoad before its first yield, so after StartCoroutine this loop waits
            // until that file finishes and files never load in parallel.
            if(!m_bIsLoad) {
                if(sIndex < sCnt) {
                    m_sSeqId = sSeqIndex;
                    if(IS_DEBUG) { 
                      Debug.Log("process = " + sSeqIndex + " path = " + filePathList[ sIndex ]);
                    }
                    // The delay grows with the index and counts from this file's own start: with
                    // delay 0.5, index 2 waits 1.0 s after the first two have already finished.
                    StartCoroutine(load(filePathList[sIndex], sSeqIndex, returnData, delay * sIndex));
                    sSeqIndex++;
                    sIndex++;

                }
                else {
                    break;
                }
            }
            else {
                yield return null;
            }
        }
    }

    const string ROOT_PATH = "resource";

    public void Load(eResourceType type, string filePath) {
        s_sSeqId++;
        m_sSeqId = s_sSeqId;
        m_eResourceType = type;
        // The type prints as its enum name, so Load(texture, "bg/a.png") requests
        // "resource/texture/bg/a.png" under both roots.
        string pFilepath = string.Format("{0}/{1}/{2}", ROOT_PATH, type, filePath);
        StartCoroutine(load(pFilepath, s_sSeqId));
    }

    eResourceType m_eResourceType;

    bool m_bGroupDownload = false;

    bool m_bIsLoad = false;

    public System.Action<int, Texture2D> TextureLoadEnd;
    public System.Action<int, AudioClip> AudioLoadEnd;
    public System.Action<int, byte[]> BytesLoadEnd;

    IEnumerator load(string filePath, int seqIndex, bool returnData = true, float delay = 0.0f) {
        m_bIsLoad = true;
        yield return new WaitForSeconds(delay);
        // Backslashes are deleted, not turned into slashes: a\b.png becomes ab.png.
        filePath = filePath.Replace("\\",string.Empty);
        string pPath = s_pLocalRootPath + filePath;
        
        if(IS_DEBUG) { 
          Debug.Log(pPath);
        }
        // A cached file wins, so a changed server file is not fetched while the local copy exists.
        if(System.IO.File.Exists(pPath)) {
            switch(m_eResourceType) {
                case eResourceType.texture:
                    using(WWW www = new WWW("file://" + pPath)) {
                        yield return www;
                        if(TextureLoadEnd != null) { TextureLoadEnd( seqIndex, (www.error == null) ? www.texture : null); }
                    }
                    break;

                case eResourceType.audio:
                    using(WWW www = new WWW("file://" + pPath)) {
                        yield return www;
                        AudioClip pClip = null;
                        if(www.error == null) {
                            pClip = www.audioClip;
                        }
                        if(AudioLoadEnd != null) { AudioLoadEnd( seqIndex, pClip ); }
                    }
                    break;

                case eResourceType.bytes:
                    var pByteData = System.IO.File.ReadAllBytes(pPath);
                    if(BytesLoadEnd != null) { BytesLoadEnd( seqIndex, pByteData ); }
                    break;
            }
        }
        else {
            string pDownloadPath = s_pServerRootPath + filePath;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(pPath));

            using(WWW www = new WWW(pDownloadPath)) {
                yield return www;

                if(www.error == null) {
                    switch(m_eResourceType) {
                        case eResourceType.texture:
                            // Textures call back before the cache write; bytes write first; for
                            // audio a failed write is only logged and the callback still runs.
                            var pRetTex = (returnData) ? www.texture : null;
                            if(TextureLoadEnd != null) { TextureLoadEnd( seqIndex, pRetTex); }
                            System.IO.File.WriteAllBytes(pPath, www.bytes);
                            break;

                        case eResourceType.audio:
                            var pAudioData = www.bytes;
                            try {
                                System.IO.File.WriteAllBytes(pPath, pAudioData);
                            }
                            catch(System.Exception e) {
                                Debug.Log(e.Message);
                            }
                            var pRetClip = (returnData) ? www.audioClip : null;
                            if(AudioLoadEnd != null) { AudioLoadEnd( seqIndex, pRetClip); }
                            break;

                        case eResourceType.bytes:
                            var pByteData = www.bytes;
                            System.IO.File.WriteAllBytes(pPath, pByteData);
                            if(BytesLoadEnd != null) { BytesLoadEnd( seqIndex, pByteData ); }
                            break;
                    }
                }
                else {
                    if(IS_DEBUG) { 
                      Debug.LogWarning("file is undefinde... path = " + pDownloadPath);
                      Debug.LogWarning(www.error);
                    }
                    // A failed download calls back with null and writes nothing to the cache.
                    switch(m_eResourceType) {
                        case eResourceType.texture:
                            if(TextureLoadEnd != null) { TextureLoadEnd(seqIndex, null ); }
                            break;

                        case eResourceType.audio:
                            if(AudioLoadEnd != null) { AudioLoadEnd (seqIndex, null ); }
                            break;

                        case eResourceType.bytes:
                            if(BytesLoadEnd != null) { BytesLoadEnd (seqIndex, null ); }
                            break;
                    }
                }
            }
        }
        m_bIsLoad = false;

        // A single-request loader removes its whole GameObject, so it belongs on one of its own.
        if(!m_bGroupDownload) {
             Destroy(gameObject);
        }
    }
}
