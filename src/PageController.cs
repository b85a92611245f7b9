/*
 * Keeps one page on screen at a time. Initialize must run first: it stores the static instance
 * that CallPage uses. CallPage loads a page prefab from Resources by enum name, places it under
 * this object, passes it the arguments and then destroys the page it replaces.
 */
using UnityEngine;
using System.Collections;
using Torsato.Lib;

public class PageController : MonoBehaviour
{
	public enum ePage
	{
		NONE = 0,
		HomePage,
	}
	
	private static	PageController 	s_pInstance;

	private Transform				m_pPageParent;

	public string	PrefabDirPathFormat = "Prefabs/Page/{0}";
	
	private TorsatoBasePage			m_pCurPage;

	private GameManager				m_pGameMng;

	public void Initialize( GameManager gameMng )
	{
		m_pGameMng = gameMng;
		
		s_pInstance = this;

		m_pPageParent = transform;
	}
	
	public static TorsatoBasePage CallPage( ePage pageType, Hashtable args = null )
	{
		if( s_pInstance == null ){
			Debug.LogWarning( "PageController is null." );
			return null;
		}
		
		string pathFormat = s_pInstance.PrefabDirPathFormat;
		
		// The enum name fills the format, e.g. HomePage gives "Prefabs/Page/HomePage".
		string path = string.Format( pathFormat, pageType );
		
		GameObject prefab = Resources.Load( path ) as GameObject;
		
		if( prefab == null ){
			Debug.LogWarning( string.Format( "page is undefind... path={0}", path ) );
			return null;
		}
		
		GameObject obj = (GameObject) Instantiate( prefab );

		obj.transform.parent = s_pInstance.m_pPageParent;
		
		// Copies the prefab's local position and scale after reparenting to keep the values the
		// prefab was authored with.
		obj.transform.localPosition = prefab.transform.localPosition;
		obj.transform.localScale = prefab.transform.localScale;
		
		TorsatoBasePage pageScript = obj.GetComponent< TorsatoBasePage >();
		
		if( pageScript != null ){
			pageScript.SetParentScript( s_pInstance );
			pageScript.Initialize( args );
		}

		// The old page is disposed only after the new one is initialized; if the new prefab lacks
		// a TorsatoBasePage, the current page becomes null.
		if( s_pInstance.m_pCurPage != null ){
			s_pInstance.m_pCurPage.PageDispose();
			
			Destroy( s_pInstance.m_pCurPage.gameObject );
		}
		
		s_pInstance.m_pCurPage = pageScript;
		
		return pageScript;
	}
	
	public SoundManager SoundMng{
		get{
			return m_pGameMng.SoundManagerCom;
		}
	}

	public TorsatoBasePage CurrentPage{
		get{
			return s_pInstance.m_pCurPage;
		}
	}
}
