/*
	通常の魔法ボス
*/
//=============================================================================
/*!
 *	@brief キャラクターボス・魔法
*/
//-----------------------------------------------------------------------------
[UnityEngine.AddComponentMenu("Scripts/Objects/Chara/Boss/NormalBoss/appCharaBossMagic")]
public class appCharaBossMagic : appCharaBossNormalBase
{
}
