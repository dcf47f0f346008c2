/*
 * Runs a treasure box's DEAD action. OnBegin turns off the floor geometry hit and plays the "dead"
 * animation if there is one. It forces the OBJECT_DEAD gambit update and, for a local object,
 * spawns the "dead" effects. Update destroys the element only after that animation ends.
 * OnAnimation creates the box's drops on the default layer only. Coins and crystal shards go
 * through a drop-item factory. Evolution items, crystals and dummy crystals go through the Drop
 * helpers. Other types become that many plain items scattered around the drop point. Each path
 * registers what it dropped in the battle info and plays a reward sound.
 */
using UnityEngine;

/// <summary>
/// アクションクラス.
/// </summary>
public class appGimmickTreasureBoxAction_Dead : appGimmickAction
{
	private const float DROP_VELOSITY_X = 0.5f;

	private readonly Vector3 DROP_OFFSET = Vector3.up * 2.0f;

	private bool m_Animate;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public appGimmickTreasureBoxAction_Dead(appGimmick owner) :
		base("dead", Type.DEAD, owner)
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override bool Initialize(sysActionController controller)
	{
		if (!base.Initialize(controller)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// Without a dead animation, m_Animate is false and this Update never destroys the element.
		if (m_Animate) {
			if (m_Owner.IsAnimEnd()) {
				m_Owner.element.Destroy();
			}
		}
	}

	/// <summary>
	/// 指定したアクションに遷移可能かどうかのチェック.
	/// </summary>
	/// <returns>指定のが遷移可能であれば true</returns>
	public override bool IsActionChangeTo(Type actionType)
	{
		switch (actionType) {
		case Type.NUT:
			return false;
		}

		return base.IsActionChangeTo(actionType);
	}
	public override bool IsActionChangeFrom(Type actionType)
	{
		return base.IsActionChangeFrom(actionType);
	}

	/// <summary>
	/// 動作開始.
	/// </summary>
	public override void OnBegin()
	{
		// This calls ResetTimer instead of base.OnBegin, so the base's target lookup does not run
		// here.
		this.ResetTimer();

		m_Owner.SetGeoHitEnable(false, "geo_floor");

		if (m_Owner.HasAnim(appGimmickAnim.DEAD))
		{
			m_Animate = true;
			m_Owner.PlayAnim(appGimmickAnim.DEAD, 1.0f);
		}
		else
		{
			m_Animate = false;
		}

		m_Owner.UpdateGambitForce(appGambitCondition.Type.OBJECT_DEAD);

		if (m_Owner.element.IsOption(appObjectElement.OPTION_CHECKPOINT)) {
		}

		// Death effects are spawned only for a local object. Looping ones stop after more than 1.0
		// of effect time, or once the owner is gone or out of DEAD.
		if (m_Owner.isLocalObject) {
			appObjectData.EffectBase data = m_Owner.element.data.GetEffect("dead");
			if (data != null) {
				string[] names = data.GetEffectNames();
				if (names != null) {
					for (int i = 0; i < names.Length; i++) {
						sysEffect eff = appEffectFactory.Create(names[i], m_Owner.GetBodyCenter(0.2f) + m_Owner.GetDrawOffset());
						if (eff != null) {
							if (eff.IsLoopFlag()) {
								eff.SetEventUpdate((sysEffect eff_) => {
									if (eff_.GetTime() > 1.0f || m_Owner == null || m_Owner.GetActionType() != (int)appGimmick.ActionType.DEAD) {
										eff_.Stop();
									}
								});
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 動作終了.
	/// </summary>
	public override void OnEnd()
	{
		base.OnEnd();
	}

	/// <summary>
	/// アニメーションイベント.
	/// </summary>
	public override void OnAnimation(sysAnimationEvent.Action action)
	{
		base.OnAnimation(action);

		// ドロップ処理.
		if (m_Owner.IsDefaultLayer() == false) {	// レイヤーが違うのでドロップしないように.
			return;
		}

		// A non-treasure owner yields null data and returns here, so treasure is non-null for the
		// rest of the method.
		appGimmickTreasureBox treasure = m_Owner as appGimmickTreasureBox;
		var dropItemData = (treasure != null) ? treasure.GetItemDropDatas() : null;
		if (dropItemData == null) {
			return;
		}

		appGameParam.BattleInfo battleInfo = appCommon.instance.battleInfo;
		if (battleInfo == null) {
			return;
		}

		for (int i = 0; i < dropItemData.Length; i++) {
			appObjectData.DropBase.Item item = dropItemData[i];
			// Drops start 2 units above the box. A normal coin drop moves this to 1 unit.
			Vector3 dropPos = (treasure.GetPos()) + DROP_OFFSET;
			bool isSpecial = false;
			appDropItemFactory dropItem = null;

			switch (item.type) {
			case appCommonParam.ItemType.COIN:
				// With IsForceDummyCrystal set, a coin entry becomes a single dummy crystal
				// instead of coins.
				if (treasure != null && treasure.IsForceDummyCrystal) {
					isSpecial = DropDummyCrystal(item, dropPos, battleInfo);
				} else {
					dropItem = appDropItemManager.instance.CreateFactory(item.cnt, 0);
					dropPos = treasure.GetPos() + (Vector3.up * 1.0f);
					battleInfo.AddCoinReg(item.cnt);
				}
				break;
			case appCommonParam.ItemType.CRYSTAL_SHARD:
				dropItem = appDropItemManager.instance.CreateFactory(0, item.cnt);
				battleInfo.AddCrystalShardReg(item.cnt);
				break;
			}

			// ファクトリーが有効ならそっちの処理を通るように.
			if (dropItem != null) {
				dropItem.Initialize(dropPos);
				dropItem.setAutoCollect = true;
				appSoundManager.instance.PlaySE("reward3");
				continue;
			} else if (isSpecial) {
				continue;
			}

			// ドロップ位置計算.
			if (i != 0) {
				dropPos = CalcDropPos(dropPos, dropItemData.Length, i, 1.0f);
			}

			// 通常のドロップはすべて石になっています.
			switch (item.type) {
			case appCommonParam.ItemType.EVOLUTION:
				if (treasure != null && treasure.IsForceDummyCrystal) {
					isSpecial = DropDummyCrystal(item, dropPos, battleInfo);
				} else {
					isSpecial = DropEvolutionItem(item, dropPos, battleInfo);
				}
				break;

			case appCommonParam.ItemType.CHARA:
				// Chara and buildup entries always drop as one dummy crystal, with the rarity
				// looked up by DropDummyCrystal.
				isSpecial = DropDummyCrystal(item, dropPos, battleInfo);
				break;

			case appCommonParam.ItemType.BUILDUP:
				isSpecial = DropDummyCrystal(item, dropPos, battleInfo);
				break;

			case appCommonParam.ItemType.CRYSTAL:
				isSpecial = DropCrystal(item, dropPos, battleInfo);
				break;
			}

			// 特殊な処理ならスルー.
			if (isSpecial) {
				continue;
			}
		
			// 通常のドロップ.
			appItemController.instance.CreateItem(item.id.ToString(), dropPos, Vector3.zero);
			for (int j = 1, jmax = item.cnt; j < jmax; j++) {
				Vector3 tPos = (Vector3.right * Random.Range(-3.0f, 3.0f)) + (Vector3.up * Random.Range(0f, 3f));
				appItemController.instance.CreateItem(item.id.ToString(), dropPos + tPos, Vector3.zero);
			}

			// 獲得SE.
			appSoundManager.instance.PlaySE("reward3");
		}
	}

	/// <summary>
	/// 各ドロップの処理.
	/// </summary>
	private bool DropEvolutionItem(appObjectData.DropBase.Item drop, Vector3 pos, appGameParam.BattleInfo battleInfo)
	{
		// Returns false only on a type mismatch. Otherwise it returns true and plays the sound
		// even if no drop item was created.
		if (drop.type != appCommonParam.ItemType.EVOLUTION) {
			return false;
		}

		for (int i = 0; i < drop.cnt; i++) {
			// Units whose evolution data is missing are skipped. Each created unit is registered
			// as one material with its own spread position and upward velocity.
			appItemParam.EvolutionData data = appItemParam.GetEvolutionData(drop.id);
			if (data == null) {
				continue;
			}

			appDropItem dropItem = appDropItemManager.instance.CreateDropItem(appDropItemManager.ItemType.MATERIAL, 1, drop.id, data.GetRarity());
			if (dropItem != null) {
				Vector3 tPos = m_Owner.GetPos();
				Vector3 tDropPos = CalcDropPos(pos, drop.cnt, i, 1.0f);

				Vector3 tVel = Vector3.zero;
				tVel.x = Random.Range(-0.5f, 0.5f);
				tVel.y = appDropItemManager.instance.Param.velYMax * 0.5f;
				dropItem.Initialize(tDropPos, tVel, tPos.y);
				battleInfo.AddMaterialReg(1);
				dropItem.setAutoCollect = true;

				// スプライトの書き換え.
				UISprite thumbnail = dropItem.gameObject.GetComponentInChildren<UISprite>();
				if (thumbnail != null) {
					thumbnail.spriteName = data.GetUiThumbnail();
				}
			}
		}

		// 獲得SE.
		appSoundManager.instance.PlaySE("reward3");

		return true;
	}
	private bool DropDummyCrystal(appObjectData.DropBase.Item drop, Vector3 pos, appGameParam.BattleInfo battleInfo)
	{
		// Rarity stays 0 for coins, for missing data, and for any type not listed.
		int rarity = 0;
		switch (drop.type) {
		case appCommonParam.ItemType.CHARA:
			appCharaParam.Data chara = appCharaParam.GetData(drop.id);
			rarity = (chara != null) ? chara.GetRarity() : 0;
			break;
		case appCommonParam.ItemType.BUILDUP:
			appItemParam.BuildupData buildup = appItemParam.GetBuildupData(drop.id);
			rarity = (buildup != null) ? buildup.GetRarity() : 0;
			break;
		case appCommonParam.ItemType.EVOLUTION:
			appItemParam.EvolutionData evo = appItemParam.GetEvolutionData(drop.id);
			rarity = (evo != null) ? evo.GetRarity() : 0;
			break;
		case appCommonParam.ItemType.COIN:
			rarity = 0;
			break;
		}

		// Only one dummy crystal is created, whatever drop.cnt is, and one is registered.
		appDropItem dropItem = appDropItemManager.instance.CreateDropItem(appDropItemManager.ItemType.CRYSTAL_DUMMY, 1, 0, rarity);
		if (dropItem != null) {
			Vector3 tPos = m_Owner.GetPos();
			Vector3 tVel = Vector3.zero;
			tVel.x = Random.Range(-0.5f, 0.5f);
			tVel.y = appDropItemManager.instance.Param.velYMax * 0.5f;
			dropItem.Initialize(pos, tVel, tPos.y);
			battleInfo.AddCrystalDummyReg(1);
			dropItem.setAutoCollect = true;

			// スプライトの書き換え.
			UISprite thumbnail = dropItem.gameObject.GetComponentInChildren<UISprite>();
			if (thumbnail != null) {
				thumbnail.spriteName = appUIUtil.GetCrystalSpriteName(rarity);
			}
		}

		// 獲得SE.
		appSoundManager.instance.PlaySE("gachaCrstlAppear");

		return true;
	}
	private bool DropCrystal(appObjectData.DropBase.Item drop, Vector3 pos, appGameParam.BattleInfo battleInfo)
	{
		if (drop.type != appCommonParam.ItemType.CRYSTAL) {
			return false;
		}

		// Creates one crystal per unit, spreads them with CalcDropPos, registers one each and
		// returns true.
		for (int i = 0; i < drop.cnt; i++) {
			appDropItem dropItem = appDropItemManager.instance.CreateDropItem(appDropItemManager.ItemType.CRYSTAL, 1, 0, 0);
			if (dropItem != null) {
				Vector3 tPos = m_Owner.GetPos();
				Vector3 tDropPos = CalcDropPos(pos, drop.cnt, i, 1.0f);
				Vector3 tVel = Vector3.zero;
				tVel.x = Random.Range(-0.5f, 0.5f);
				tVel.y = appDropItemManager.instance.Param.velYMax * 0.5f;
				dropItem.Initialize(tDropPos, tVel, tPos.y);
				battleInfo.AddCrystalReg(1);
				dropItem.setAutoCollect = true;
			}
		}

		// 獲得SE.
		appSoundManager.instance.PlaySE("gachaCrstlAppear");

		return true;
	}

	/// <summary>
	/// ドロップ位置の計算.
	/// </summary>
	private Vector3 CalcDropPos(Vector3 centerPos, int max, int current, float offset)
	{
		Vector3 result = centerPos;

		// Positions are centered on the input point. With max 3 and offset 1, size is 2, so
		// indices 0, 1 and 2 shift x by -1, 0 and +1. With max 1, index 0 stays put.
		float size = offset * (max - 1);
		result.x += ((current * offset) - (size * 0.5f));
		// Y gets a random jitter of up to ±1.2 times offset.
		result.y += Random.Range(-offset, offset) * 1.2f;

		return result;
	}
}
