/*
	通常の武器ボス（弓）
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・弓
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/NormalBoss/appCharaBossBow")]
public class appCharaBossBow : appCharaBossNormalBase
{
}
