using UnityEngine;

/// <summary>
/// <para>POP UP</para>
/// 
/// 通信しています.
/// </summary>
public class ConnectingPopup : TorsatoBasePopup {


}
