/*
 * Shows one team member's icon in the in-game UI. Setup builds a battle icon from sprite names
 * built from a two-digit id and finds the anger gauge widgets under this object. SetID binds the
 * icon to a member of the local team player, and that member's element id then refreshes the icon
 * through the CharaId setter. Each frame, Update advances the icon and copies the member's anger
 * rate into the gauge, showing the max marker while anger is full. Open and Close pass through to
 * the open/close controller when one is set.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Ui/appUIIngameCharaIcon")]
public class appUIIngameCharaIcon : sysMonoBehaviour
{
	/*
	-------------------------------------------------------------------
		Public variables
	-------------------------------------------------------------------
	*/
	public int ID { get { return m_Id; } }


	/*
	-------------------------------------------------------------------
		Private variables
	-------------------------------------------------------------------
	*/
	protected string CharaId 
	{ 
		get{ return m_CharaId; } 
		set
		{
			// The string is stored even when no icon exists yet, so setting this before Setup only
			// records the id and does not refresh the icon.
			m_CharaId = value;

			if( m_CharaIcon != null )
			{
				// int.Parse throws a FormatException for a non-numeric id, and that exception
				// leaves the icon unchanged.
				int charaId = int.Parse(m_CharaId);
				
				m_CharaIcon.SetCharaParamId( appCharaParam.GetData(charaId), true );
			}
		}
	}

	/*
	-------------------------------------------------------------------
		MonoBehaviour methods
	-------------------------------------------------------------------
	*/
	protected void Awake() 
	{
	}
	
	/*
	-------------------------------------------------------------------
		Public methods
	-------------------------------------------------------------------
	*/
	public void Setup(int id) 
	{
		Transform baseTrans = transform;
		
		// The "00" format pads to two digits, so id 3 gives sprite names such as "Chara03" and
		// "BG03", while id 100 gives "Chara100".
		string idStr = id.ToString("00");
		
		m_CharaIcon = new appUICharaBattleIcon(gameObject);
		
		if( m_CharaIcon != null )
		{
			m_CharaIcon.SetMainSprite("Chara"+idStr);
			m_CharaIcon.SetWeaponSprite("Weapon"+idStr);
			m_CharaIcon.SetBackSprite("BG"+idStr);
			
			m_CharaIcon.SetAttrSprite("Attribute"+idStr);
			m_CharaIcon.SetFrameSprite("Frame"+idStr);
			m_CharaIcon.SetFrameRainbow("FrameRainbow");
		}

		// 怒りゲージ
		GameObject gaugeGo = NGUIUtil.FindChildAll(baseTrans, "Gauge_bar_chara");
		// The gauge and the max marker are optional, and Update skips all anger handling when the
		// gauge is not found.
		if( gaugeGo != null ) m_AngerGauge = gaugeGo.GetComponent<UISprite>();
		m_AngerMax = NGUIUtil.FindChildComponentAll<UIWidget>(baseTrans, "AngerMax", true);
	}
	
	private void Start()
	{
	}
	
	protected void Update()
	{
		if( m_CharaIcon != null )m_CharaIcon.Update();

		// 怒りゲージ
		if( m_AngerGauge != null )
		{
			appTeamPlayer localPlayer = appTeamManager.localPlayer;
			if( localPlayer != null )
			{
				appTeamPlayer.Member member = localPlayer.GetMember(m_Id);
				if( member != null )
				{
					appCharaElement charaElement = member.GetElement();

					if( charaElement != null && charaElement.isAlive )
					{
						// 怒り表示にゲージが満タン状態の場合はここでエフェクト再生する
						float beforeAmount = m_AngerGauge.fillAmount;
						bool isAngerMax = charaElement.IsAngerMax();

						m_AngerGauge.fillAmount = charaElement.GetAngerRate();
						if( m_AngerMax != null )
						{
							m_AngerMax.alpha = isAngerMax ? 1f : 0f;
						}

						// The sound plays only on the local player's icon and only when the
						// previous fill was below 1. For example, a fill of 0.9 followed by full
						// anger plays it once, and later frames skip it while the stored fill
						// stays at 1.
						if( charaElement.IsLocalPlayer() && beforeAmount < 1f && charaElement.IsAngerMax() )
						{
							appSoundManager.instance.PlaySE("gameStart");
						}
					}
				}
			}
		}
	}
	
	public void Open()
	{
		if( m_OpenCloseCtrl != null )m_OpenCloseCtrl.Open();
	}
	
	public void Close()
	{
		if( m_OpenCloseCtrl != null )m_OpenCloseCtrl.Close();
	}
	
	public void SetID(int id)
	{
		// A negative id is rejected with a warning and m_Id keeps its previous value.
		if( id < 0 )
		{
			Debug.LogWarning("無効なIDが設定されます > "+id.ToString()+" @"+gameObject.name);
			return;
		}

		m_Id = id;

		// 切り替え
		appTeamPlayer.Member member = appTeamManager.localPlayer.GetMember(m_Id);

		// Only a member that has been created registers this icon as its button and pushes its
		// element id into CharaId.
		if( member != null && member.IsCreate() )
		{
			member.SetButton(this);
			CharaId = member.GetElement().GetId();
		}
	}

	public void RequestDamageBlink()
	{
	}
	
	
	/*
	-------------------------------------------------------------------
		 STATUS
	-------------------------------------------------------------------
	*/
	enum STATUS
	{
		ATTACK = 0,
		MOVE,
		STOP,

		MAX,
	}


	/*
	-------------------------------------------------------------------
		Private variable
	-------------------------------------------------------------------
	*/
	private appUiOpenCloseController m_OpenCloseCtrl;
	private appUICharaIcon m_CharaIcon;

	// 怒りゲージ
	private UISprite m_AngerGauge;
	private UIWidget m_AngerMax;
	
	/// <summary>
	/// Stays -1 until SetID accepts a non-negative id.
	/// </summary>
	private int m_Id = -1;
	private string m_CharaId = string.Empty;
}
