/*
 * Turns each step of a gambit script into a command object and runs it against an
 * appObjectElement. COMMAND_CLASS has one row per Type value, in the same order, giving the
 * display name, the subclass to build and an extra integer. CreateCommand parses a type name or
 * takes an enum value, builds the matching subclass by reflection and calls Initialize so the
 * command knows its owning appGambit and its Type; any failure gives an appGambitCommand_None.
 * Each subclass's Execute acts on the element's owner object, the stage setting, the sound manager
 * or the gambit's work slots. Encode writes the type name plus any subclass value, but Decode
 * reads only the subclass value, so the type must be fixed by CreateCommand before Decode fills in
 * the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
public class appGambitCommand
{
	//****************************************
    // コマンドタイプ.
	//****************************************
	public enum Type
	{
        /** 無し. **/
        NONE,

        /** 次のエリアへ. **/
        NEXTAREA,

        /** ステージクリア. **/
        STAGECLEAR,

        /** 死亡. **/
        DEAD,

        /** 攻撃１. **/
        ATTACK_1,

        /** 攻撃２. **/
        ATTACK_2,

        /** 攻撃３. **/
        ATTACK_3,

        /** 移動せずに攻撃１. **/
        STOPATTACK_1,

        /** 近づく. **/
        APPROACH,

        /** 右へ移動. **/
        MOVE_RIGHT,
        
        /** 左へ移動. **/
        MOVE_LEFT,
        
        /** 逃げる. **/
        ESCAPE,

        /** ダッシュで逃げる. **/
        ESCAPE_DASH,

        /** エリアから逃げる. **/
        LOSTESCAPE,

        /** 停止. **/
        NUT_STOP,

        /** 左右移動. **/
        NUT_MOVE_LR,

        /** 範囲内左右移動. **/
        NUT_MOVE_RANGE_LR,

        /** 地上モード. **/
        MOVE_GROUND,

        /** 飛行モード. **/
        MOVE_AIR,

        /** アクション１. **/
        ACTION_1,

        /** アクション２. **/
        ACTION_2,

        /** アクション３. **/
        ACTION_3,

        /** アクション４. **/
        ACTION_4,

        /** アクション５. **/
        ACTION_5,

        /** アクション６. **/
        ACTION_6,

        /** アクション７. **/
        ACTION_7,

        /** アクション８. **/
        ACTION_8,

        /** アクション９. **/
        ACTION_9,

        /** アクション１０. **/
        ACTION_10,

        /** アクション１１. **/
        ACTION_11,

        /** アクション１２. **/
        ACTION_12,

        /** アクション１３. **/
        ACTION_13,

        /** アクション１４. **/
        ACTION_14,

        /** アクション１５. **/
        ACTION_15,

        /** アクション１６. **/
        ACTION_16,

        /** アクション１７. **/
        ACTION_17,

        /** アクション１８. **/
        ACTION_18,

        /** アクション１９. **/
        ACTION_19,

        /** アクション２０. **/
        ACTION_20,

        /** 非表示. **/
        DISPOFF,

        /** 表示. **/
        DISPON,

        /** モデル変更なし. **/
        MODEL_DEFAULT,

        /** モデル変更A. **/
        MODEL_A,
        
        /** モデル変更B. **/
        MODEL_B,
        
        /** ステータス１ ON **/
        STATE_1_ON,

        /** ステータス１ OFF **/
        STATE_1_OFF,

        /** ステータス２ ON **/
        STATE_2_ON,

        /** ステータス２ OFF **/
        STATE_2_OFF,

        /** ステータス３ ON **/
        STATE_3_ON,

        /** ステータス３ OFF **/
        STATE_3_OFF,

        /** ステータス４ ON **/
        STATE_4_ON,

        /** ステータス４ OFF **/
        STATE_4_OFF,

        /** バックステップ. **/
        BACKSTEP,

        /** ガンビットの先頭に戻る. **/
        CO_CONTINUE,

        /** ここで待つ. **/
        CO_WAIT_HERE,

        /** 弱点を１に変更. **/
        WEAKPOINT1,

        /** 弱点を２に変更. **/
        WEAKPOINT2,

        /** 弱点を３に変更. **/
        WEAKPOINT3,

        /** 弱点を４に変更. **/
        WEAKPOINT4,

        /** ピヨリ値を０にする. **/
        DIZZY_0,

        /** ピヨリ値に最大値の半分加算. **/
        DIZZY_HALF,

        /** ピヨリ値を最大値にする. **/
        DIZZY_FULL,

        /** SE再生. **/
        SE,

        /** VOICE再生. **/
        VOICE,

        /** ワーク操作１. **/
        WORK1,

        /** ワーク操作２. **/
        WORK2,

        /** ワーク操作３. **/
        WORK3,

        /** ワーク操作４. **/
        WORK4,

        /** 弱点を無くす. **/
        NO_WEAKPOINT,
    };

    /** メンバ変数. **/
    protected appGambit m_Owner;

    /// <summary>
    /// Set once by Initialize. ToString also uses its integer value as a row index into
    /// COMMAND_CLASS, so it must stay inside the table's range.
    /// </summary>
    protected appGambitCommand.Type m_Type;

    /// <summary>
    /// One row of COMMAND_CLASS. The row's position must equal the integer value of its Type,
    /// because ToString and CreateCommand index the table by that number.
    /// </summary>
    public struct TableInfo
    {
        /// <summary>
        /// Label returned by ToString. It is null in the default TableInfo used by the fallback
        /// path, but that path sets the type to NONE, which reads row 0 instead.
        /// </summary>
        public string name;

        /// <summary>
        /// Concrete subclass that CreateCommand builds with Activator.CreateInstance. It must
        /// derive from appGambitCommand and have a public parameterless constructor.
        /// </summary>
        public System.Type type;

        /// <summary>
        /// Extra parameter handed to Initialize. In the table only the four WORK rows set it (0 to
        /// 3), and only appGambitCommand_Work reads it, as its work slot index.
        /// </summary>
        public int ivalue;

        public TableInfo( string _name, System.Type _type, int _ivalue )
        {
            name = _name;
            type = _type;
            ivalue = _ivalue;
        }
    }

	//****************************************
    // メンバ変数.
	//****************************************

    public static appGambitCommand.TableInfo[]    COMMAND_CLASS = {
            new appGambitCommand.TableInfo( "無し", typeof( appGambitCommand_None ), 0),
            new appGambitCommand.TableInfo( "次のエリアへ", typeof( appGambitCommand_NextArea ), 0),
            new appGambitCommand.TableInfo( "ステージクリア", typeof( appGambitCommand_StageClear ), 0),
            new appGambitCommand.TableInfo( "死亡", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "攻撃１", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "攻撃２", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "攻撃３", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "移動せずに攻撃１", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "近づく", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "右へ移動", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "左へ移動", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "逃げる", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "ダッシュで逃げる", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "エリアから逃げる", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "停止", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "左右移動", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "範囲内左右移動", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "地上モード", typeof( appGambitCommand_MoveMode ), 0),
            new appGambitCommand.TableInfo( "飛行モード", typeof( appGambitCommand_MoveMode ), 0),
            new appGambitCommand.TableInfo( "アクション１", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション２", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション３", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション４", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション５", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション６", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション７", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション８", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション９", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１０", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１１", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１２", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１３", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１４", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１５", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１６", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１７", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１８", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション１９", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "アクション２０", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "非表示", typeof( appGambitCommand_Disp ), 0),
            new appGambitCommand.TableInfo( "表示", typeof( appGambitCommand_Disp ), 0),
            new appGambitCommand.TableInfo( "モデル変更(デフォルト)", typeof( appGambitCommand_ChangeModel ), 0),
            new appGambitCommand.TableInfo( "モデル変更(Ａ)", typeof( appGambitCommand_ChangeModel ), 0),
            new appGambitCommand.TableInfo( "モデル変更(Ｂ)", typeof( appGambitCommand_ChangeModel ), 0),
            new appGambitCommand.TableInfo( "ステータス１ ON", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス１ OFF", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス２ ON", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス２ OFF", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス３ ON", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス３ OFF", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス４ ON", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "ステータス４ OFF", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "バックステップ", typeof( appGambitCommand_Action ), 0),
            new appGambitCommand.TableInfo( "★ガンビットの先頭に戻る", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "★ここで待つ", typeof( appGambitCommand_ChangeState ), 0),
            new appGambitCommand.TableInfo( "弱点を１に変更", typeof( appGambitCommand_ChangeWeakPoint ), 0),
            new appGambitCommand.TableInfo( "弱点を２に変更", typeof( appGambitCommand_ChangeWeakPoint ), 0),
            new appGambitCommand.TableInfo( "弱点を３に変更", typeof( appGambitCommand_ChangeWeakPoint ), 0),
            new appGambitCommand.TableInfo( "弱点を４に変更", typeof( appGambitCommand_ChangeWeakPoint ), 0),
            new appGambitCommand.TableInfo( "ピヨリ値を０にする", typeof( appGambitCommand_Dizzy ), 0),
            new appGambitCommand.TableInfo( "ピヨリ値に最大値の半分加算", typeof( appGambitCommand_Dizzy ), 0),
            new appGambitCommand.TableInfo( "ピヨリ値を最大値にする", typeof( appGambitCommand_Dizzy ), 0),
            new appGambitCommand.TableInfo( "SE再生", typeof( appGambitCommand_Sound ), 0),
            new appGambitCommand.TableInfo( "VOICE再生", typeof( appGambitCommand_Sound ), 0),
            new appGambitCommand.TableInfo( "WORK１", typeof( appGambitCommand_Work ), 0),
            new appGambitCommand.TableInfo( "WORK２", typeof( appGambitCommand_Work ), 1),
            new appGambitCommand.TableInfo( "WORK３", typeof( appGambitCommand_Work ), 2),
            new appGambitCommand.TableInfo( "WORK４", typeof( appGambitCommand_Work ), 3),
            new appGambitCommand.TableInfo( "弱点を無くす", typeof( appGambitCommand_ChangeWeakPoint ), 0),
        };

	//****************************************
    // メンバ関数.
	//****************************************

    /** 値持ってるかチェック. **/
    public virtual bool hasValue
    {
        // False here. Sound and Work override it to true, and they also override ToValueString to
        // return the value they carry.
        get { return false; }
    }

    /// <summary>
    /// Returns the same value as GetCommandType.
    /// </summary>
    public appGambitCommand.Type GetGambitType
    {
        get { return m_Type; }
    }

    /** 概要を文字列化する. **/
    public override string ToString()
    {
        // Looks up the row at the enum's integer value. Example: ATTACK_1 is the fifth enum member
        // (value 4), so it reads row 4. The enum and the table both have 69 entries in matching
        // order; adding a Type without a row at the same position breaks this lookup.
        return COMMAND_CLASS[(int)m_Type].name;
    }

    /** 概要を文字列化する. **/
    public virtual string ToValueString()
    {
        // Empty for commands with no value. Subclasses whose hasValue is true return their stored
        // value instead.
        return string.Empty;
    }

    /** コマンド生成. **/
    public static appGambitCommand CreateCommand( appGambit gambit, string cmdTypeName )
    {
        // A null or empty name skips straight to the NONE fallback below.
        if( string.IsNullOrEmpty( cmdTypeName ) == false )
        {
            try
            {
                // This two-argument Enum.Parse is case-sensitive and throws ArgumentException for
                // an unknown name, which the catch turns into the fallback. It also accepts
                // numeric text: "4" gives ATTACK_1, and "99" parses fine but is rejected by the
                // length check that follows.
                appGambitCommand.Type type = (appGambitCommand.Type)System.Enum.Parse( typeof( appGambitCommand.Type ), cmdTypeName );

                // Only the upper bound is checked. A negative numeric string such as "-1" passes
                // here and throws on the array index; the catch below handles it like a parse
                // failure.
                if( (int)type < COMMAND_CLASS.Length )
                {
                    appGambitCommand.TableInfo info = COMMAND_CLASS[(int)type];

                    // Every row in the table names a type. A default TableInfo would have null
                    // here and would fall through to NONE.
                    if( info.type != null )
                    {
                        System.Object obj = System.Activator.CreateInstance(info.type);
                        // Guards against a table row naming a class that does not derive from
                        // appGambitCommand; such a row also ends in the NONE fallback.
                        if( obj as appGambitCommand != null )
                        {
                            appGambitCommand cmd = (appGambitCommand)obj;

                            // The whole table row is passed so that overrides such as
                            // appGambitCommand_Work can read ivalue during setup.
                            cmd.Initialize( gambit, type, info );
                            return cmd;
                        }
                    }
                }
            }
            catch( System.Exception e )
            {
                // Logs the exception and continues to the fallback, so a bad name never leaves the
                // caller with null.
                appDebugMenu.LogError( e.ToString() );
            }
        }

        // Shared fallback: a bad name always yields a working no-op command instead of null.
        appGambitCommand cmd2 = new appGambitCommand_None();

        // Uses a default TableInfo, with null name, null type and ivalue 0. ToString still works
        // because NONE indexes row 0 of the table.
        cmd2.Initialize( gambit, appGambitCommand.Type.NONE, new appGambitCommand.TableInfo() );

        return cmd2;
    }

    /** コマンド生成. **/
    public static appGambitCommand CreateCommand( appGambit gambit, appGambitCommand.Type cmdType )
    {
        // Same lookup as the string overload but without parsing and without a try block. Values
        // at or past the table length fall back to NONE.
        if( (int)cmdType < COMMAND_CLASS.Length )
        {
            appGambitCommand.TableInfo info = COMMAND_CLASS[(int)cmdType];

            if( info.type != null )
            {
                // Reflection needs the public parameterless constructor that each subclass below
                // declares.
                System.Object obj = System.Activator.CreateInstance(info.type);
                if( obj as appGambitCommand != null )
                {
                    appGambitCommand cmd = (appGambitCommand)obj;

                    // Binds the owning gambit and the requested type before the command is
                    // returned.
                    cmd.Initialize( gambit, cmdType, info );
                    return cmd;
                }
            }
        }

        appGambitCommand cmd2 = new appGambitCommand_None();

        cmd2.Initialize( gambit, appGambitCommand.Type.NONE, new appGambitCommand.TableInfo() );

        return cmd2;
    }

    /// <summary>
    /// Overrides must call this base so that m_Owner and m_Type are set. appGambitCommand_Work does
    /// so before reading its slot index from info.
    /// </summary>
    public virtual void Initialize( appGambit gambit, appGambitCommand.Type type, appGambitCommand.TableInfo info )
    {
        // The owning gambit. appGambitCommand_Work uses it in Execute to write a work slot.
        m_Owner = gambit;

        m_Type = type;
    }

    /// <summary>
    /// Empty hook for subclasses; nothing here holds anything that needs releasing.
    /// </summary>
    public virtual void Release()
    {
    }

    /// <summary>
    /// Runs the command against one element. The base does nothing, so a Type whose class leaves
    /// this alone has no effect.
    /// </summary>
    public virtual void Execute( appObjectElement element )
    {
    }

    /** コマンドタイプ取得. **/
    public appGambitCommand.Type GetCommandType()
    {
        // Returns the same value as the GetGambitType property.
        return m_Type;
    }

    //========================================
    // 入出力.
    //========================================
    public virtual sysJson Encode()
    {
        // Builds a JSON object whose "type" field holds the enum member name, the same form
        // CreateCommand(string) parses. Subclasses call this first and then add their own fields.
        sysJson json = new sysJson( sysJson.Type.OBJECT );

        json.AddField( "type", m_Type.ToString() );

        return json;
    }
    
    public virtual void Decode( IDictionary json )
    {
        // The base has nothing to read; "type" is not read back here because the type is set at
        // creation. A null or empty dictionary returns early in every override as well.
        if( json == null || json.Count == 0 ) { return; }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** アクション発行系コマンド. **/
public class appGambitCommand_Action : appGambitCommand
{
    public appGambitCommand_Action() 
    {
    }

    /// <summary>
    /// Passes the command's Type straight to the owner object's OnGambitEvent, so the object
    /// decides what DEAD, the attacks, the moves, ACTION_1 to ACTION_20 and BACKSTEP do.
    /// </summary>
    public override void Execute( appObjectElement element )
    {
        // An element without an owner object makes this command do nothing.
        appObject obj = element.GetOwner();

        if( obj != null )
        {
            obj.OnGambitEvent( m_Type );
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** 次のエリアコマンド. **/
public class appGambitCommand_NextArea : appGambitCommand
{
    /// <summary>
    /// Becomes true after the first run, so LoadNextArea is requested at most once per command
    /// instance even if Execute is called again.
    /// </summary>
    private bool m_Executed;

    public appGambitCommand_NextArea() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        if( m_Executed == false )
        {
            appStageSetting setting = element.GetStageSetting();

            // Passes the index of the element's current area. The stage setting uses it to decide
            // which area to load next.
            setting.LoadNextArea( element.GetAreaInfo().index );

            m_Executed = true;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** 無しコマンド. **/
public class appGambitCommand_None : appGambitCommand
{
    public appGambitCommand_None() 
    {
    }

    /// <summary>
    /// Intentionally empty. It is both the NONE entry and the result of any failed CreateCommand.
    /// </summary>
    public override void Execute( appObjectElement element )
    {
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** ステージクリアコマンド. **/
public class appGambitCommand_StageClear : appGambitCommand
{
    /// <summary>
    /// Set on the first Execute; later calls skip the body.
    /// </summary>
    private bool m_Executed;

    public appGambitCommand_StageClear() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        if( m_Executed == false )
        {
            m_Executed = true;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** モードタイプコマンド. **/
public class appGambitCommand_MoveMode : appGambitCommand
{
    public appGambitCommand_MoveMode() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        appObject obj = element.GetOwner();

        if( obj != null )
        {
            // Only MOVE_GROUND is tested explicitly, so any other type built as this class, in the
            // table only MOVE_AIR, takes the air branch.
            if( m_Type == appGambitCommand.Type.MOVE_GROUND )
            {
                // 地上モードへ.
                if( obj.isAirMode == true )
                {
                    // Switches only when the object is currently in air mode, so repeated runs do
                    // not keep resetting an object that is already on the ground.
                    obj.SetMoveModeGround();
                }
            }
            else
            {
                // 飛行モードへ.
                if( obj.isGroundMode == true )
                {
                    // Likewise switches only from ground mode; an object in neither mode is left
                    // alone.
                    obj.SetMoveModeAir();
                }
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** 表示状態変更コマンド. **/
public class appGambitCommand_Disp : appGambitCommand
{
    public appGambitCommand_Disp() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        appObject obj = element.GetOwner();

        if( obj != null )
        {
            // DISPOFF hides the owner object and DISPON shows it; any other type leaves visibility
            // unchanged.
            if( m_Type == appGambitCommand.Type.DISPOFF )
            {
                obj.SetDisp(false);
            }
            else if( m_Type == appGambitCommand.Type.DISPON )
            {
                obj.SetDisp(true);
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** OPTION状態変更コマンド. **/
public class appGambitCommand_ChangeState : appGambitCommand
{
    public appGambitCommand_ChangeState() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        // Each ON/OFF pair sets or clears one of four option flags on the element itself, not on
        // its owner object. CO_CONTINUE and CO_WAIT_HERE are also mapped to this class in the
        // table, but no case matches them, so Execute changes nothing for them.
        switch( m_Type )
        {
        case appGambitCommand.Type.STATE_1_ON:
            element.SetOption( appObjectElement.OPTION_STATE_1 );
            break;

        case appGambitCommand.Type.STATE_1_OFF:
            element.ResetOption( appObjectElement.OPTION_STATE_1 );
            break;

        case appGambitCommand.Type.STATE_2_ON:
            element.SetOption( appObjectElement.OPTION_STATE_2 );
            break;

        case appGambitCommand.Type.STATE_2_OFF:
            element.ResetOption( appObjectElement.OPTION_STATE_2 );
            break;

        case appGambitCommand.Type.STATE_3_ON:
            element.SetOption( appObjectElement.OPTION_STATE_3 );
            break;

        case appGambitCommand.Type.STATE_3_OFF:
            element.ResetOption( appObjectElement.OPTION_STATE_3 );
            break;

        case appGambitCommand.Type.STATE_4_ON:
            element.SetOption( appObjectElement.OPTION_STATE_4 );
            break;

        case appGambitCommand.Type.STATE_4_OFF:
            element.ResetOption( appObjectElement.OPTION_STATE_4 );
            break;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** 弱点変更コマンド. **/
public class appGambitCommand_ChangeWeakPoint : appGambitCommand
{
    public appGambitCommand_ChangeWeakPoint() 
    {
    }

    public override void Execute( appObjectElement element )
    {
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** ピヨリ値の変更コマンド. **/
public class appGambitCommand_Dizzy : appGambitCommand
{
    public appGambitCommand_Dizzy() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        // ボスだけ処理.
        appCharaBoss owner = element.GetOwner() as appCharaBoss;
        // The as cast yields null both when there is no owner and when the owner is not an
        // appCharaBoss, so only boss characters are affected.
        if( owner == null ) { return; }

        // DIZZY_0 sets the boss's dizzy value to zero, DIZZY_HALF adds half the maximum, and
        // DIZZY_FULL sets it to the maximum, all through bossElem.
        switch( m_Type )
        {
        case appGambitCommand.Type.DIZZY_0:
            owner.bossElem.SetDizzyValue0();
            break;

        case appGambitCommand.Type.DIZZY_HALF:
            owner.bossElem.AddDizzyValueHalf();
            break;
        
        case appGambitCommand.Type.DIZZY_FULL:
            owner.bossElem.SetDizzyValueFull();
            break;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** モデル変更コマンド. **/
public class appGambitCommand_ChangeModel : appGambitCommand
{
    public appGambitCommand_ChangeModel() 
    {
    }

    public override void Execute( appObjectElement element )
    {
        appObject obj = element.GetOwner();

        if( obj != null )
        {
            // A dead owner keeps its current model.
            if( obj.IsAlive() == true )
            {
                // Maps the model types to indices: MODEL_DEFAULT to 0, MODEL_A to 1 and MODEL_B to
                // 2.
                if( m_Type == appGambitCommand.Type.MODEL_DEFAULT )
                {
                    obj.ChangeModel(  0, true );
                }
                else if( m_Type == appGambitCommand.Type.MODEL_A )
                {
                    obj.ChangeModel(  1, true );
                }
                else if( m_Type == appGambitCommand.Type.MODEL_B )
                {
                    obj.ChangeModel(  2, true );
                }
            }
        }
    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** サウンドコマンド. **/
public class appGambitCommand_Sound : appGambitCommand
{
    /// <summary>
    /// Starts as empty so that ToValueString and Encode never output null before Decode fills it.
    /// </summary>
    private string  m_Name = string.Empty;

    public appGambitCommand_Sound() 
    {
    }

    /** 値持ってるかチェック. **/
    public override bool hasValue
    {
        get { return true; }
    }

    /** 概要を文字列化する. **/
    public override string ToValueString()
    {
        return m_Name;
    }

    public override void Execute( appObjectElement element )
    {
        // SE always plays through the global sound manager. VOICE plays through the owner object
        // when there is one, and falls back to the global manager when the element has no owner.
        switch( m_Type )
        {
        case appGambitCommand.Type.SE:
            appSoundManager.instance.PlaySE( m_Name );
            break;

        case appGambitCommand.Type.VOICE:
            {
                appObject obj = element.GetOwner();
                if( obj != null )
                {
                    obj.PlayVOICE(m_Name);
                }
                else
                {
                    appSoundManager.instance.PlayVOICE( m_Name );
                }
            }
            break;
        }
    }

    //========================================
    // 入出力.
    //========================================
    public override sysJson Encode()
    {
        // Calls the base first so "type" is written, then adds "name".
        sysJson json = base.Encode();

        json.AddField( "name", m_Name );

        return json;
    }
    
    public override void Decode( IDictionary json )
    {
        // An empty dictionary leaves the current name unchanged.
        if( json == null || json.Count == 0 ) { return; }

        // Reads "name" through the safe getter, which is the same key that Encode writes.
        m_Name = MiniJSONUtil.GetSafeString( json, "name" );

    }
}

////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////////////////
/** ワーク操作コマンド. **/
public class appGambitCommand_Work : appGambitCommand
{
    /// <summary>
    /// Work slot index taken from the table row's ivalue: WORK1 gives 0, WORK2 gives 1, WORK3 gives
    /// 2 and WORK4 gives 3.
    /// </summary>
    private int m_Index;

    /// <summary>
    /// Value to store in the slot. It is read from JSON by Decode and stays 0 until then.
    /// </summary>
    private int  m_Value;

    public appGambitCommand_Work() 
    {
    }

    /** 値持ってるかチェック. **/
    public override bool hasValue
    {
        get { return true; }
    }

    /** 概要を文字列化する. **/
    public override string ToValueString()
    {
        return m_Value.ToString();
    }

    /// <summary>
    /// Calls the base first so the owner and type are set, then takes the slot index from the row.
    /// </summary>
    public override void Initialize( appGambit gambit, appGambitCommand.Type type, appGambitCommand.TableInfo info )
    {
        base.Initialize( gambit, type, info );

        m_Index = info.ivalue;
    }

    public override void Execute( appObjectElement element )
    {
        // Writes into the owning gambit's work slot, not the element's. Example: WORK3 decoded
        // with "value" 5 calls SetWork(2, 5).
        m_Owner.SetWork( m_Index, m_Value );
    }

    //========================================
    // 入出力.
    //========================================
    public override sysJson Encode()
    {
        sysJson json = base.Encode();

        // Stores the value next to the base "type" field; the slot index is not written because it
        // comes back from the table when the command is re-created.
        json.AddField( "value", m_Value );

        return json;
    }
    
    public override void Decode( IDictionary json )
    {
        if( json == null || json.Count == 0 ) { return; }

        // Reads "value" as an integer through the safe getter; the index already came from
        // Initialize.
        m_Value = MiniJSONUtil.GetSafeInt( json, "value" );
    }
}
