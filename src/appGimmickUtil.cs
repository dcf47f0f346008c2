/// <summary>
/// Helpers that map an id string to a gimmick type and choose drop items for an element.
/// </summary>
public static class appGimmickUtil
{
	public static appGimmick.GimmickType GetGimmickType(string id)
	{
		if(!string.IsNullOrEmpty(id)) {
			// Compares string hash codes against each enum name from NONE up to TREASUREBOX, so
			// "LAUNCHER" maps to LAUNCHER; empty, null or unmatched ids give NONE.
			int hash = id.GetHashCode();
			for(int i = 0;i < (int)appGimmick.GimmickType.MAX;i++) {
				appGimmick.GimmickType type = (appGimmick.GimmickType)i;
				if(hash == type.ToString().GetHashCode()) {
					return type;
				}
			}
		}

		return appGimmick.GimmickType.NONE;
	}

	public static appObjectData.DropBase.Box[] GetDropBoxes(appObjectElement element, appCommonParam.DropType dropType)
	{
		return appCommon.instance.battleInfo.GetDrops(element, dropType);
	}

	public static appObjectData.DropBase.Item GetDropItem(appObjectElement element, appObjectData.DropBase.Box box)
	{
		if(box != null) {
			if(box.area > 0) {
				appTeam team = element.GetTeam();
				// Area numbers start at 1 while ranks are looked up from 0, so area 2 reads rank
				// index 1. A drop is given only when that rank is known and the box rank is at
				// least that rank.
				int rank = team.GetAreaRank(box.area - 1);
				if(rank != -1) {
					if(box.rank >= rank) {
						return box.GetDrop(element.Random);
					}
				}

				return null;
			}
			else {
				return box.GetDrop(element.Random);
			}
		}

		return null;
	}
}
