/*
 * Holds per-attack settings decoded from a JSON list, one Info per distinct "atk" id, each with a
 * display time, a time offset and a position offset. The outer Decode builds the dictionary,
 * Info's constructor applies defaults and then runs its own Decode, and GetInfo looks entries up
 * by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class appAttackCountParam
{
    [System.Serializable]
    public class Info
    {
        public string           attackId = string.Empty;
        public float            dispTime;
        public float            timeOffset;
        public Vector2          posOffset = Vector2.zero;

		/// <summary>
		/// Defaults are set before decoding, so a null or empty dictionary leaves dispTime at 2.0,
		/// timeOffset at 0.5 and a zero position offset.
		/// </summary>
		public Info( string key, IDictionary json )
		{
            attackId = string.Empty;
			dispTime = 2.0f;
			timeOffset = 0.5f;
			posOffset = Vector2.zero;

			if( json != null )
			{
				Decode( json );
			}
		}

		public void Decode( IDictionary json )
		{
			if( json == null || json.Count <= 0 ) return;

			attackId = MiniJSONUtil.GetSafeString( json, "atk", string.Empty );
			dispTime = MiniJSONUtil.GetSafeFloat( json, "dtime", 2.0f );
			timeOffset = MiniJSONUtil.GetSafeFloat( json, "ofstime", 0.5f );
			posOffset = MiniJSONUtil.GetSafeVector2( json, "ofspos", Vector2.zero );
		}

        public sysJson Encode()
        {
            return null;
        }
    }

    private Dictionary<string, Info>	m_Infos;

	public appAttackCountParam( IList json )
	{
		if( json != null )
		{
			Decode( json );
		}
	}

	public bool isValid { get { return m_Infos != null && m_Infos.Count > 0; } }
    public Dictionary<string, Info> infos { get { return m_Infos; } }

    public Info GetInfo( string key )
    {
		if( m_Infos != null )
		{
			Info info = null;
			if( m_Infos.TryGetValue( key, out info ) == true )
			{
				return info;
			}
			return null;
		}
        return null;
	}

	public bool Decode( IList json )
	{
		// A null or empty list returns false and keeps any dictionary built by an earlier call.
		if( json == null || json.Count <= 0 ) return false;

		m_Infos = new Dictionary<string, Info>();
		for( int i = 0; i < json.Count; ++i )
		{
			IDictionary	element = (IDictionary)json[i];
			string		key = MiniJSONUtil.GetSafeString( element, "atk" );
			// When the same "atk" id appears twice, the first element wins and later ones are
			// skipped.
			if( m_Infos.ContainsKey( key ) == false )
			{
				Info	info = new Info( key, element );
				m_Infos.Add( key, info );
			}
		}
		return true;
	}
}
