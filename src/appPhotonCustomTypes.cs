/*
 * Registers serializers with Photon so Unity vectors and three battle event types can travel in
 * network messages. Each type gets a one-byte code plus a function that turns an instance into
 * bytes and one that rebuilds it. Vectors are packed here as raw floats, while the event types
 * write and read their own bytes. Register must run before any of these types is sent or received.
 */
using UnityEngine;
using System;
using System.IO;
using ExitGames.Client.Photon;

public static class appPhotonCustomTypes
{
	/// <summary>
	/// Each code must be distinct and the same on every peer, because the receiver picks the
	/// deserializer by that byte alone.
	/// </summary>
	public static void Register()
	{
		PhotonPeer.RegisterType(typeof (Vector2), (byte) 'W', SerializeVector2, DeserializeVector2) ;
		PhotonPeer.RegisterType(typeof (Vector3), (byte) 'V', SerializeVector3, DeserializeVector3) ;
		
		PhotonPeer.RegisterType(typeof (appBattleEventData), (byte) 'T', SerializeCustom, DeserializeCustom) ;
		PhotonPeer.RegisterType(typeof (appBattleEventData_PlayerDead), (byte) 'D', SerializeCustomPlayerDead, DeserializeCustomPlayerDead) ;
		PhotonPeer.RegisterType(typeof (appBattleEventData_PlayerRevive), (byte) 'R', SerializeCustomPlayerRevive, DeserializeCustomPlayerRevive) ;
	}
	
	private static byte[] SerializeCustom(object customobject)
	{    
		appBattleEventData customType = (appBattleEventData)customobject;
		return customType.Serialize();
	}
	
	private static object DeserializeCustom(byte[] bytes)
	{    
		appBattleEventData customType =  new appBattleEventData();;
		customType.Deserialize(bytes);
		return customType;
	}
	
	private static byte[] SerializeCustomPlayerDead(object customobject)
	{
		appBattleEventData_PlayerDead _customobject = (appBattleEventData_PlayerDead)customobject;
		// count only sets the stream's starting capacity; ToArray returns just the bytes Serialize
		// actually wrote.
		MemoryStream s = new MemoryStream(_customobject.count);
		_customobject.Serialize(s);
		return s.ToArray();
	}
	
	private static object DeserializeCustomPlayerDead(byte[] bytes)
	{
		appBattleEventData_PlayerDead customType = new appBattleEventData_PlayerDead();
		// Reading starts at offset 0 because Photon passes in only this object's payload.
		customType.Deserialize(bytes, 0);
		return customType;
	}
	
	private static byte[] SerializeCustomPlayerRevive(object customobject)
	{
		appBattleEventData_PlayerRevive _customobject = (appBattleEventData_PlayerRevive)customobject;
		// As with the dead-player event, count is just a capacity hint.
		MemoryStream s = new MemoryStream(_customobject.count);
		_customobject.Serialize(s);
		return s.ToArray();
	}
	
	private static object DeserializeCustomPlayerRevive(byte[] bytes)
	{
		appBattleEventData_PlayerRevive customType = new appBattleEventData_PlayerRevive();
		customType.Deserialize(bytes, 0);
		return customType;
	}

	/// <summary>
	/// Layout is x then y as 4-byte floats, 8 bytes in all, in the byte order BitConverter uses on
	/// this machine.
	/// </summary>
	private static byte[] SerializeVector2(object customobject)
	{    
		Vector2 vo = (Vector2)customobject;
		MemoryStream s = new MemoryStream(8);
		s.Write(BitConverter.GetBytes(vo.x), 0, 4);
		s.Write(BitConverter.GetBytes(vo.y), 0, 4);
		return s.ToArray();
	}
	
	/// <summary>
	/// Floats are read at offsets 0 and 4, so input shorter than 8 bytes makes
	/// BitConverter.ToSingle throw.
	/// </summary>
	private static object DeserializeVector2(byte[] bytes)
	{    
		Vector2 vo= new Vector2();
		vo.x = BitConverter.ToSingle(bytes, 0);
		vo.y = BitConverter.ToSingle(bytes, 4);
		return vo;
	}

	/// <summary>
	/// Same scheme as Vector2 with z appended: 12 bytes, with x at 0, y at 4 and z at 8.
	/// </summary>
	private static byte[] SerializeVector3(object customobject)
	{    
		Vector3 vo = (Vector3)customobject;
		MemoryStream s = new MemoryStream(12);
		s.Write(BitConverter.GetBytes(vo.x), 0, 4);
		s.Write(BitConverter.GetBytes(vo.y), 0, 4);
		s.Write(BitConverter.GetBytes(vo.z), 0, 4);
		return s.ToArray();
	}
	
	private static object DeserializeVector3(byte[] bytes)
	{    
		Vector3 vo= new Vector3();
		vo.x = BitConverter.ToSingle(bytes, 0);
		vo.y = BitConverter.ToSingle(bytes, 4);
		vo.z = BitConverter.ToSingle(bytes, 8);
		return vo;
	}	
}
