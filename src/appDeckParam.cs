/*
 * Keeps one deck per stage id in a dictionary and lets callers set or read a stage's deck. The
 * whole map round-trips through sysJson: Encode writes an "infos" array of key/deck pairs, and
 * Decode clears the map and rebuilds it from that same shape.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class appDeckParam
{
	private	Dictionary< string, appPlayerPrefs.UserDeckParam >	m_DeckInfos = new Dictionary< string, appPlayerPrefs.UserDeckParam >();

	public appDeckParam()
	{
	}

	public Dictionary< string, appPlayerPrefs.UserDeckParam > deckInfos
	{
		get
		{
			return m_DeckInfos;
		}
	}

	// キャッシュ消え防止用
	public appPlayerPrefs.UserDeckParam firstDesc
	{
		get
		{
			// Returns the deck whose key comes first in the dictionary's key order; with no
			// entries arrKeys is empty, and indexing [0] throws IndexOutOfRangeException.
			string[] arrKeys	= new string[ m_DeckInfos.Keys.Count ];
			m_DeckInfos.Keys.CopyTo( arrKeys, 0 );
			return	m_DeckInfos[ arrKeys[ 0 ] ];
		}
	}

	// 初期化
	private void Initialize()
	{
	}

	// クリア
	public void Clear()
	{
		m_DeckInfos.Clear();
	}

	// 指定したステージのデッキを変更する
	public void ChangeDeck( string stageId, appPlayerPrefs.UserDeckParam deck )
	{
		// Inserts the deck for a new stage id or replaces the one already stored.
		if( m_DeckInfos.ContainsKey( stageId ) )
		{
			m_DeckInfos[ stageId ]	= deck;
		}
		else
		{
			m_DeckInfos.Add( stageId, deck );
		}
	}

	// 指定したステージのデッキを変更する
	public void ChangeDeck( string stageId, appTeamPlayer.Desc desc )
	{
        // A null desc leaves the map unchanged.
        if (desc != null)
        {
            ChangeDeck(stageId, new appPlayerPrefs.UserDeckParam(desc));
        }
	}


	public appPlayerPrefs.UserDeckParam GetDeck( string stageId )
	{
		if( m_DeckInfos.ContainsKey( stageId ) )
		{
			return	m_DeckInfos[ stageId ];
		}

		// A missing stage yields a fresh deck with every slot filled by AddBlank; it is not
		// stored, so a later GetDeck for that stage builds another one.
		appPlayerPrefs.UserDeckParam	deck = new appPlayerPrefs.UserDeckParam();
		for( int i = 0; i < deck.count; ++i )
		{
			deck.AddBlank( i );
		}

		return deck;
	}

	public sysJson Encode()
	{
		sysJson	result = new sysJson( sysJson.Type.OBJECT );

		sysJson	info = new sysJson( sysJson.Type.ARRAY );
		foreach( KeyValuePair< string, appPlayerPrefs.UserDeckParam > pair in m_DeckInfos )
		{
			sysJson	child = new sysJson( sysJson.Type.OBJECT );
			child.AddField( "key", pair.Key );
			child.AddField( "deck", pair.Value.Encode() );
			info.Add( child );
		}
		result.AddField( "infos", info );

		return result;
	}

	public void Decode( sysJson json )
	{
		m_DeckInfos.Clear();
		if( json != null && json.count > 0 && json.HasField( "infos" ) == true )
		{
			sysJson	infos = json.GetField( "infos" );
			if( infos != null && infos.count > 0 )
			{
				sysJson[]	array = infos.ToArray();
				for( int i = 0, num = infos.count; i < num; ++i )
				{
					sysJson	element = array[i];
					// Elements without a "key" field are skipped; a key repeated in the array
					// makes Dictionary.Add throw ArgumentException.
					if( element != null && element.HasField( "key" ) == true )
					{
						string					key = element.GetFieldString( "key" );
						appPlayerPrefs.UserDeckParam	deck = new appPlayerPrefs.UserDeckParam( element.GetField( "deck" ) );
						m_DeckInfos.Add( key, deck );
					}
				}
			}
		}
	}
}
