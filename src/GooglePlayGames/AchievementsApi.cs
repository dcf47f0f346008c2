/*
 * Declares the callback signature used to report progress on an achievement identifier and receive
 * a success flag.
 */
using System;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi;
using UnityEngine;
using Types = global::GooglePlayGames.Native.Cwrapper.Types;

namespace GooglePlayGames
{
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
