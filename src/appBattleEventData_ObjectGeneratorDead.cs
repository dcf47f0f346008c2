/*
 * リクエスト：ものだべ死亡
 */
public class appBattleEventData_ObjectGeneratorDead : appBattleEventData.Request
{
    public override appBattleEventData.Type type { get { return appBattleEventData.Type.OBJECT_GENERATOR_DEAD; }}

    //作成コード
    public override int code { get { return 0x81; } }

    //データサイズ
    public override int count { get { return 4; } }

    //===================================================================

    public int index;

    /*
     * 文字列化
     */
    public override string ToString()
    {
        return "ObjectDead: index=" + index;
    }

    /*
     * イベント
     */
    public override void OnEvent()
    {
        // A live object is killed by force; without one, the element's life is set to 0 so it is
        // treated as dead when it spawns.
        if (index != appObject.INDEX_INVALID)
        {
            appObject obj = appObjectUtil.FindMultiAlive(index);
            if(obj != null)
            {
                // Skips objects that are already dead, so a repeated event has no effect.
                if (obj.IsDead() == false)
                {
                    obj.SetForceDead(true);
                }
            }
            else
            {
                appObjectElement elm = appObjectUtil.FindElement(index);
                if(elm != null)
                {
                    elm.SetLife(0f, true);
                }
            }
        }
    }
    public static appBattleEventData.Request Create()
    {
        return new appBattleEventData_ObjectGeneratorDead();
    }

    /*
     * コピー
     */
    public override appBattleEventData.Request Clone(int playerId)
    {
        return new appBattleEventData_ObjectGeneratorDead()
        {
            index = base.GetCloneIndex(playerId, this.index),
        };
    }
    
    /*
     * シリアライズ
     */
    public override void Serialize(System.IO.MemoryStream ms)
    {
        // Uses the machine's byte order; both sides must share it.
        ms.Write(System.BitConverter.GetBytes(index), 0, 4);
    }

    /*
     * デシリアライズ
     */
    public override int Deserialize(byte[] bytes, int n)
    {
        index = System.BitConverter.ToInt32(bytes, n);

        // Returns the number of bytes consumed, so the caller can move on to the next record.
        return count;
    }
}
