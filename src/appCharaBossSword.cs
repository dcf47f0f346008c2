/*
	通常の武器ボス（剣）
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・剣
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/NormalBoss/appCharaBossSword")]
public class appCharaBossSword : appCharaBossNormalBase
{
}
