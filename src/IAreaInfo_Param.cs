/*
 * Contract for objects that save to and load from JSON under a prefix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IAreaInfo_Param
{
	void Save( sysJson json, string prefix );
	void Load( IDictionary json, string prefix );
}
