/// <summary>
/// Holds one boss attack step's settings: the animation, attack parameter and collider names, plus
/// the chaining fields that SetSerialInfo fills. SetSerialInfo copies them from the current step
/// and reads only the serial flag of the next step; a null step leaves its fields unchanged.
/// ClearSerialInfo resets the blend fields but leaves isSerial, the names and actParam as they are.
/// </summary>
public class appBossActionWorkInfo {
	public string anmName;
	public string atkParamName;
	public string atkColliderName;
	public bool isOwnLerp;
	public bool isNxtLerp;
	public string lerpAnmName;
	public appBossAction_Attack.Phase dstPhase;
	public bool isSerial;
	public appBossActionWorkInfoParam.ParamBase actParam;

	public appBossActionWorkInfo ()
	{
	}

	public void SetSerialInfo (sysActionGroup.ActionInfo.ActionIdInfo current, sysActionGroup.ActionInfo.ActionIdInfo next, bool serial)
	{
		if (current != null) {
			lerpAnmName = current.lerpAnmName;
			dstPhase = current.dstPhase;
			isOwnLerp = current.isSerial;
			isSerial = serial;
		}
		if (next != null) {
			isNxtLerp = next.isSerial;
		}
	}

	public void ClearSerialInfo ()
	{
		isOwnLerp = false;
		isNxtLerp = false;
		lerpAnmName = string.Empty;
		dstPhase = appBossAction_Attack.Phase.Fire;
	}
}
