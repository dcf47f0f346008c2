/*
	通常の武器ボス（こぶし）
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・こぶし
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/NormalBoss/appCharaBossFist")]
public class appCharaBossFist : appCharaBossNormalBase
{
}
