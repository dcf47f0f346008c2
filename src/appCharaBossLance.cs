/*
	通常の武器ボス（やり）
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・やり
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/NormalBoss/appCharaBossLance")]
public class appCharaBossLance : appCharaBossNormalBase
{
}
