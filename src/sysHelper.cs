/*
 * Static Unity helpers for several jobs: setting layers across a hierarchy, finding children and
 * components, string table and substring utilities, a recursive file search under a root folder,
 * adding a component by type name, evenly spaced offset tables, encrypted PlayerPrefs, and MD5,
 * SHA-256 and XOR checksums. The GUI part works in a fixed design resolution. GUIScreen_Begin
 * stores the design size and an aspect-fitted virtual size in two static fields. Every GUIScreen_
 * control converts its rectangle corners through GUIScreenToMainScreen before calling Unity's
 * immediate-mode GUI, so GUIScreen_Begin must run before any conversion or control. The
 * sysJson-backed text fields keep the raw edited text inside the json object, so text that does
 * not parse yet survives between frames.
 */
using UnityEngine;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public static class sysHelper
{
	/// <summary>
	/// Pairs a name with a precomputed hash. GetIndex&lt;T&gt; matches entries by nameHash alone,
	/// so nameHash must equal name.GetHashCode() for a lookup by name to find the entry.
	/// </summary>
	public class HashCode
	{
		public string			name;
		public int				nameHash;
	}

	/// <summary>
	/// Shared builder for any caller; being static, its contents persist between uses until a
	/// caller clears it.
	/// </summary>
	public static StringBuilder stringBuilder = new StringBuilder();

	/// <summary>
	/// Aspect-fitted virtual screen size in design units, written only by GUIScreen_Begin. On one
	/// axis it equals the design size and on the other it is at least as large, so the design area
	/// fits inside it, centered.
	/// </summary>
	private static Vector2 m_GUIScreen = Vector2.zero;
	/// <summary>
	/// Design size passed to GUIScreen_Begin. Both fields stay zero until it runs, and the
	/// conversions below divide by m_GUIScreen, so Begin must come before any conversion or control
	/// call.
	/// </summary>
	private static Vector2 m_GUIScreenFix = Vector2.zero;

	/// <summary>
	/// オブジェクトの子供ごとレイヤ設定.
	/// </summary>
	public static void SetLayer(GameObject obj, int layer, bool child)
	{
		// The layer is set on obj before descending. With child true, every descendant gets it
		// depth-first through recursion; with false, only obj changes.
		obj.layer = layer;
		if( child == true ){
			for( int i=0; i<obj.transform.childCount; i++ ){
				SetLayer(obj.transform.GetChild(i).transform.gameObject, layer ,child);
			}
		}
	}

	/// <summary>
	/// 子オブジェクト検索.
	/// </summary>
	public static GameObject FindChild(GameObject obj, string name )
	{
		// Looks up a child by name under obj's transform and returns its GameObject, or null when
		// none matches.
		Transform	trans = obj.transform.FindChild(name);
		if( trans != null ){
			return trans.gameObject;
		}
		return null;
	}

	/// <summary>
	/// 子オブジェクト検索.
	/// </summary>
	public static GameObject FindChild(string objName, string name)
	{
		// GameObject.Find resolves the parent by name among active objects. The child lookup is
		// tried only when the parent was found, and a miss at either step yields null.
		GameObject obj = GameObject.Find (objName);
		if (obj != null) {
			Transform trans = obj.transform.FindChild (name);
			if (trans != null) {
				return trans.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// コンポーネントの検索.
	/// </summary>
	public static T FindComponent<T>() where T : Component
	{
		// Returns the first loaded active object of type T, or null when none exists; the cast
		// with as yields null rather than throwing.
		return UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
	}

	/// <summary>
	/// コンポーネントの検索.
	/// </summary>
	public static T FindComponent<T>(GameObject obj) where T : Component
	{
		return obj.GetComponent<T>();
	}

	/// <summary>
	/// コンポーネントを子オブジェクトから検索.
	/// </summary>
	public static T FindComponentInChildren<T>(GameObject obj) where T : Component
	{
		return obj.GetComponentInChildren<T>();
	}
	/// <summary>
	/// コンポーネントを子オブジェクトから名前検索.
	/// </summary>
	public static T FindComponentInChildren<T>(GameObject obj, string name) where T : Component
	{
		// GetComponentsInChildren includes obj itself, so a matching component on obj is returned
		// before any child's.
		T[]	comps = obj.GetComponentsInChildren<T>();
		if (comps != null) {
			for (int i = 0; i < comps.Length; i++) {
				// Component.name is the owning GameObject's name, so this matches by object name,
				// and the first match in hierarchy order wins.
				if (comps[i].name == name) {
					return comps[i];
				}
			}
		}
		return null;
	}


	/// <summary>
	/// 文字列からインデックスを検索.
	/// </summary>
	public static int GetIndex(string[] tbl, string str)
	{
		// A null table and an absent string both yield -1; with duplicates, the lowest index is
		// returned.
		if( tbl != null ){
			for ( int i = 0; i < tbl.Length; i++) {
				if (tbl[i] == str) {
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 文字列からインデックスを検索.
	/// </summary>
	public static int GetIndex<T>(T[] tbl, string str) where T : sysHelper.HashCode
	{
		if (tbl != null) {
			// Only hashes are compared, so the table's nameHash values must come from the same
			// string GetHashCode. For example, an entry built from "idle" is found by
			// GetIndex(tbl, "idle").
			int	strHash = str.GetHashCode();
			for ( int i = 0; i < tbl.Length; i++) {
				if (tbl[i].nameHash == strHash) {
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// ファイル名からフルパスの文字列を取得.
	/// </summary>
	public static string GetDataPath(string rootFolder, string fileName)
	{
		return _GetDataPath(rootFolder, fileName);
	}
	/// <summary>
	/// ファイル名からフルパスの文字列を取得.
	/// </summary>
	private static string _GetDataPath(string rootFolder, string fileName)
	{
		// Depth-first search: this folder's files are checked first, then each subfolder in turn,
		// and the first full path found is returned up the recursion. Null means no match anywhere
		// below rootFolder.
		DirectoryInfo	dInfo = new DirectoryInfo(rootFolder);
		if( dInfo != null ){
			// ファイル.
			FileInfo[] files = dInfo.GetFiles();
			for( int i=0; i<files.Length; i++){
				// File names are compared exactly, extension and case included.
				if (files[i].Name == fileName) {
					// ファイルが存在した.
					return files[i].FullName;
				}
			}
			// フォルダ.
			DirectoryInfo[]	dirs = dInfo.GetDirectories();
			for( int i=0; i<dirs.Length; i++){
				// Subfolders whose names contain "Materials", "Textures" or ".fbm" anywhere are
				// skipped along with all their descendants.
				if( dirs[i].Name.IndexOf("Materials") != -1 ) continue;
				if( dirs[i].Name.IndexOf("Textures") != -1 ) continue;
				if( dirs[i].Name.IndexOf(".fbm") != -1 ) continue;
				string path = _GetDataPath(dirs[i].FullName, fileName);
				// A null result from one subfolder lets the loop go on to the next sibling.
				if( string.IsNullOrEmpty(path) == false ) return path;
			}
		}
		return null;
	}

	/// <summary>
	/// Resolves a type only in the assembly that defines sysMonoBehaviour, so typeName must be the
	/// namespace-qualified name of a type compiled there; otherwise the result is null.
	/// </summary>
	public static Type GetType(string typeName)
	{
		Type	monoType = typeof(sysMonoBehaviour);
		return monoType.Assembly.GetType(typeName);
	}
	/// <summary>
	/// 文字列からコンポーネントを追加.
	/// </summary>
	public static Component AddComponent(GameObject gameObject, string typeName)
	{
		Type	type = GetType(typeName);
		if( type != null ){
			// Reached only for a resolved type; an unknown name returns null without touching
			// gameObject.
			return gameObject.AddComponent(type);
		}
		return null;
	}

	/// <summary>
	/// 回復すべき位置の配列.
	/// ミス対策済み.
	/// </summary>
	public static float[] GetOffsetTbl(int numMax, float range)
	{
		// マージン設定(n - 1).
		float[]	offsetTbl = new float[numMax];
		// Range is divided into numMax - 1 gaps so the last entry lands exactly on range. For
		// example, numMax 5 and range 1 give 0, 0.25, 0.5, 0.75, 1. With numMax 1 the single entry
		// is 0, and numMax 0 gives an empty array.
		float offsetMargin = ((numMax > 1) ? range / (numMax - 1) : range);
		// 上限下限を求める.
		for( int idx=0; idx<numMax; idx++ ){
			offsetTbl[idx] =  (idx * offsetMargin);
		}
		return offsetTbl;
	}

	/// <summary>
	/// 回復すべき位置の配列.
	/// ランダムで返される.
	/// ミス対策済み.
	/// </summary>
	public static float[] GetRandomOffsetTbl(int numMax, float range)
	{
		// マージン設定(n - 1).
		float[]	offsetTbl = new float[numMax];
		// Builds the same evenly spaced values as GetOffsetTbl, so the set of values is identical
		// and only their order changes.
		float offsetMargin = ((numMax > 1) ? range / (numMax - 1) : range);
		// 上限下限を求める.
		for( int idx=0; idx<numMax; idx++ ){
			offsetTbl[idx] =  (idx * offsetMargin);
		}
		// ランダム再編成.
		for( int cnt=0; cnt<numMax; cnt++){
			// Each slot is swapped with a slot picked from the whole array. The integer Range
			// excludes numMax, so idx is always a valid index.
			int	idx = UnityEngine.Random.Range(0, numMax);
			float	tmp = offsetTbl[cnt];
			offsetTbl[cnt] = offsetTbl[idx];
			offsetTbl[idx] = tmp;
		}

		return offsetTbl;
	}

	/// <summary>
	/// Color(0～255).
	/// </summary>
	public static Color Color(int r, int g, int b)
	{
		// Scales 0–255 channel values to Unity's 0–1 floats; for example, 255 becomes 1.0 and 128
		// about 0.502. Values outside 0–255 are not clamped.
		float border = 1f / 255f;
		// Unity's three-argument Color constructor sets alpha to 1.
		return new Color(r * border, g * border, b * border);
	}
	/// <summary>
	/// Color(0～255).
	/// </summary>
	public static Color Color(int r, int g, int b, int a)
	{
		float border = 1f / 255f;
		return new Color(r * border, g * border, b * border, a * border);
	}

	public static string GetStringRemoveFront(string str, string rm)
	{
		// Keeps the text from the first occurrence of rm to the end, rm included. For example,
		// "Assets/Res/a.png" with "Res" gives "Res/a.png"; without a match, str is returned as is.
		int	idx = str.IndexOf(rm);
		if (idx != -1) {
			return str.Substring(idx, str.Length - idx);
		}
		return str;
	}
	public static string GetStringRemove(string str, string rm)
	{
		int	idx = str.IndexOf(rm);
		if (idx != -1) {
			// Truncates at the first occurrence of rm; for example, "file.txt" with "." gives
			// "file".
			return str.Remove(idx);
		}
		return str;
	}

	/// <summary>
	/// 文字列の取捨選択.
	/// 指定された文字から文字までの取得.
	/// </summary>
	public static string GetStringPickup( string str, char st, char ed )
	{
		// Both delimiters use their first occurrence, so "[abc]" with '[' and ']' gives "abc". The
		// end must come after the start, or the Substring length is negative and it throws. A
		// missing delimiter gives an empty string.
		int	idx_s = str.IndexOf(st);
		int	idx_e = str.IndexOf(ed);
		if( idx_s != -1 && idx_e != -1 ){
			return str.Substring(idx_s+1, idx_e-idx_s-1);
		}
		return string.Empty;
	}

	/// <summary>
	/// 指定された文字から文字までの取得.
	/// </summary>
	public static bool GetStringPickup(string str, char st, char ed, ref string head, ref string pick)
	{
		int idx_s = str.IndexOf(st);
		int idx_e = str.IndexOf(ed);
		if (idx_s != -1 && idx_e != -1) {
			// For example, "move(3)" with '(' and ')' gives pick "3" and head "move".
			pick = str.Substring(idx_s + 1, idx_e - idx_s - 1);
		} else {
			// On failure neither ref argument is touched, so callers keep their previous values.
			return false;
		}
		// head is everything before the start delimiter and is set only after pick succeeded.
		head = str.Remove(idx_s);
		return true;
	}

	public static string GetHeadUpper(this string str)
	{
		// An empty string throws here because index 0 does not exist.
		char lead = str[0];
		// Only ASCII a–z are raised, by the fixed offset between the cases. "hello" becomes
		// "Hello", while "élan" or "1st" stay unchanged.
		if ('a' <= lead && lead <= 'z' ){
			lead = (char)(lead + ('A' - 'a'));
		}
		return (lead + str.Substring(1));
	}

	/// <summary>
	/// オブジェクトの読み込み.
	/// 拡張子除外.
	/// </summary>
	public static UnityEngine.Object LoadResource(string path, Type type)
	{
		string	dir = Path.GetDirectoryName(path);
		string	file = Path.GetFileNameWithoutExtension(path);
		// Resources.Load takes a path without extension, relative to a Resources folder, so the
		// extension is dropped and the directory rejoined with '/'. For example, "ui/icon.png"
		// loads "ui/icon".
		string	fullpath = dir + "/" + file;
		return Resources.Load(fullpath, type);
	}

	/// <summary>
	/// フォルダが存在しない場合は作る.
	/// </summary>
	public static void MakeDirectory(string path)
	{
		// Only the directory part of path is created, so a full file path can be passed;
		// "save/slot/data.json" ensures "save/slot" exists.
		path = System.IO.Path.GetDirectoryName(path);
		path = path.Replace('\\', '/');
		string[] items = path.Split('/');
		string work = string.Empty;
		// Components are accumulated with '/' into work. Starting at 1, the first component is
		// used only as a prefix and is never checked or created itself. For "a/b/c" the checks are
		// "a/b", then "a/b/c"; for "/home/x" the empty first component makes the check "/home".
		for (int i = 1; i < items.Length; i++) {
			work += items[i - 1];
			if (System.IO.Directory.Exists(work + "/" + items[i]) == false ) {
				System.IO.Directory.CreateDirectory(work + "/" + items[i]);
			}
			work += "/";
		}
	}

	public static string PrefsCipherRead(sysCipher.SharedKey key, string prefKey)
	{
		// 存在しない.
		if( PlayerPrefs.HasKey(prefKey) == false ){
			// A missing key reads as an empty string rather than null.
			return string.Empty;
		}
		sysCipher crypt	= new sysCipher();
		crypt.Key = key;
		string	base64Encrypted = PlayerPrefs.GetString(prefKey);
		// The stored string is passed to DecryptRijndael under the given shared key, so it must
		// have been written by PrefsCipherWrite with the same key.
		return crypt.DecryptRijndael(base64Encrypted);
	}
	public static void PrefsCipherWrite(sysCipher.SharedKey key, string prefKey, string data)
	{
		sysCipher crypt = new sysCipher();
		crypt.Key = key;
		// The encrypted string replaces any earlier value stored under prefKey.
		string base64Encrypted = crypt.EncryptRijndael(data);
		PlayerPrefs.SetString(prefKey, base64Encrypted);
	}

	/// <summary>
	/// MD5の計算処理を行い、16進数の文字列を返却します.
	/// </summary>
	public static string CalcMd5(string srcStr, Encoding enc)
	{
		MD5 md5 = MD5.Create();
		byte[] srcBytes = enc.GetBytes(srcStr);
		byte[] destBytes = md5.ComputeHash(srcBytes);
		var result = new StringBuilder();
		foreach (byte b in destBytes) {
			// "x2" writes each byte as two lowercase hex digits, so an MD5 result is always 32
			// characters.
			result.Append(b.ToString("x2"));
		}
		return result.ToString();
	}
	public static string CalcMd5(byte[] srcBytes)
	{
		MD5 md5 = MD5.Create();
		// Same digest and hex format as the string overload, but over raw bytes with no encoding
		// step.
		byte[] destBytes = md5.ComputeHash(srcBytes);
		var result = new StringBuilder();
		foreach (byte b in destBytes) {
			result.Append(b.ToString("x2"));
		}
		return result.ToString();
	}

	public static string CalcMd5(FileInfo fileInfo)
	{
		// The whole file is read into memory before hashing.
		var	reader = fileInfo.OpenRead();
		byte[] srcBytes = new byte[reader.Length];
		reader.Read(srcBytes, 0, (int)reader.Length);
		reader.Close();
		MD5 md5 = MD5.Create();
		byte[] destBytes = md5.ComputeHash(srcBytes);
		var result = new StringBuilder();
		foreach (byte b in destBytes) {
			result.Append(b.ToString("x2"));
		}
		return result.ToString();
	}

	/// <summary>
	/// チェックサム.
	/// </summary>
	public static byte CheckSum(string srcStr, Encoding enc)
	{
		// The checksum depends on the chosen encoding, since it works on the encoded bytes.
		byte[] srcBytes = enc.GetBytes(srcStr);
		int	zeroCnt = 0;
		byte sum = 0;
		for (int i = 0; i < srcBytes.Length; i++) {
			// Zero bytes leave an XOR unchanged, so they are counted separately and folded in at
			// the end.
			if( srcBytes[i] == 0 ) zeroCnt++;
			sum = (byte)(sum ^ srcBytes[i]);
		}
		// For example, ASCII "AB" gives 0x41 ^ 0x42 = 0x03 with no zeros, so the result is 3. The
		// count is XORed as an int, and only its low 8 bits survive the byte cast.
		sum = (byte)(sum ^ zeroCnt);
		return sum;
	}
	/// <summary>
	/// SHA256の計算処理を行い、16進数の文字列を返却します.
	/// </summary>
	public static string CalcSHA256(string srcStr, Encoding enc)
	{
		SHA256	sha256 = SHA256.Create();
		byte[] srcBytes = enc.GetBytes(srcStr);
		byte[] destBytes = sha256.ComputeHash(srcBytes);
		var result = new StringBuilder();
		foreach (byte b in destBytes) {
			// Two lowercase hex digits per byte give a 64-character SHA-256 string.
			result.Append(b.ToString("x2"));
		}
		return result.ToString();
	}




	#region GUIScreen.

	/// <summary>
	/// Vector2 GUIScreenの横幅をスクリーンに近づける.
	/// </summary>
	public static Vector2 GUIScreen_SyncHorizontal(Vector2 screenSize)
	{
		Vector2	size = screenSize;
		// Keeps the given height and sets the width from the screen's aspect; for example, height
		// 640 on a 1920×1080 screen gives width about 1137.8.
		float w = (float)Screen.width / Screen.height;
		size.x = screenSize.y * w;
		return size;
	}
	/// <summary>
	/// Vector2 GUIScreenの縦幅をスクリーンに近づける.
	/// </summary>
	public static Vector2 GUIScreen_SyncVertical(Vector2 screenSize)
	{
		Vector2	size = screenSize;
		// Keeps the given width and sets the height from the screen's aspect; for example, width
		// 960 on 1920×1080 gives height 540.
		float w = (float)Screen.height / Screen.width;
		size.y = screenSize.x * w;
		return size;
	}

	/// <summary>
	/// ゲームが基準としているスクリーン座標のスタート.
	/// </summary>
	public static void GUIScreen_Begin(float width, float height)
	{
		Vector2 screenSize = new Vector2(width, height);
		// Tries fitting by width first. A negative margin means the fitted height is smaller than
		// the design height, so the fit is redone by height. For example, 960×640 on 1920×1080
		// gives height 540, which is below 640, so the result becomes about 1137.8×640.
		Vector2 syncScreenSize = GUIScreen_SyncVertical(screenSize);
		float mergin = (syncScreenSize.y - height) * 0.5f;
		if( mergin < 0 ){
			syncScreenSize = GUIScreen_SyncHorizontal(screenSize);
		}
		screenSize = syncScreenSize;
		// Both the design size and the fitted size are kept, because their difference is the
		// centering margin used by every conversion.
		m_GUIScreenFix.x = width;
		m_GUIScreenFix.y = height;

		m_GUIScreen.x = screenSize.x;
		m_GUIScreen.y = screenSize.y;
	}

	/// <summary>
	/// ゲームが基準としているスクリーン座標の終了.
	/// </summary>
	public static void GUIScreen_End()
	{
	}

	/// <summary>
	/// ゲーム画面座標からスクリーン座標変換.
	/// </summary>
	public static Vector2 GUIScreenToScreen(float x, float y)
	{
		// Half the extra room on each axis centers the design area. With a 1137.8×640 virtual size
		// and a 960×640 design, design x 0 maps to virtual x about 88.9.
		float	marginX = (m_GUIScreen.x - m_GUIScreenFix.x) / 2;
		float	marginY = (m_GUIScreen.y - m_GUIScreenFix.y) / 2;
		return new Vector2(marginX + x, marginY + y);
	}

	/// <summary>
	/// スクリーン座標からゲーム画面座標変換.
	/// </summary>
	public static Vector2 ScreenToGUIScreen(float x, float y)
	{
		// Inverse of GUIScreenToScreen, subtracting the same centering margins.
		float	marginX = (m_GUIScreen.x - m_GUIScreenFix.x) / 2;
		float	marginY = (m_GUIScreen.y - m_GUIScreenFix.y) / 2;
		return new Vector2(x - marginX, y - marginY);
	}

	/// <summary>
	/// ゲーム画面座標からメインスクリーン座標変換.
	/// </summary>
	public static Vector2 GUIScreenToMainScreen(float x, float y)
	{
		Vector2	guiVec = GUIScreenToScreen(x, y);
		Vector2	mainVec = Vector2.zero;
		// Scales virtual units to pixels. Continuing the example, 88.9 / 1137.8 × 1920 gives pixel
		// x 150, and the 960-wide design area spans 1620 pixels centered on screen.
		mainVec.x = guiVec.x / m_GUIScreen.x * Screen.width;
		mainVec.y = guiVec.y / m_GUIScreen.y * Screen.height;
		return mainVec;
	}

	/// <summary>
	/// メインスクリーン座標からゲーム画面座標変換.
	/// </summary>
	public static Vector2 MainScreenToGUIScreen(float x, float y)
	{
		Vector2 pxVec = Vector2.zero;
		// Inverse of GUIScreenToMainScreen: pixels are scaled to virtual units first, then the
		// centering margin is removed.
		pxVec.x = x / Screen.width * m_GUIScreen.x;
		pxVec.y = y / Screen.height * m_GUIScreen.y;
		return ScreenToGUIScreen(pxVec.x, pxVec.y);
	}

	/// <summary>
	/// ゲーム画面座標からカメラスクリーン座標変換.
	/// </summary>
	public static Vector2 GUIScreenToCameraScreen(float x, float y)
	{
		// 画面中央.
		x -= (m_GUIScreenFix.x / 2);
		// Coordinates are made relative to the design center so they can be scaled by the
		// half-extent ratios below.
		y -= (m_GUIScreenFix.y / 2);

		Vector2	camVec = Vector2.zero;
		// Half the virtual size maps to half the screen in pixels, so the design center lands at
		// the screen center.
		camVec.x = x / (m_GUIScreen.x / 2) * (Screen.width / 2f);
		camVec.y = y / (m_GUIScreen.y / 2) * (Screen.height / 2f);

		camVec.x += (Screen.width / 2f);
		// The y axis is flipped because GUI coordinates grow downward while this camera screen
		// space grows upward. For example, the 960×640 design center (480, 320) gives (960, 540)
		// on 1920×1080.
		camVec.y = (Screen.height / 2f) - camVec.y;

		return camVec;
	}
	/// <summary>
	/// カメラスクリーン座標からゲーム画面座標変換.
	/// </summary>
	public static Vector2 CameraScreenToGUIScreen(float x, float y)
	{
		// 画面中央.
		x -= (Screen.width / 2f);
		// Moves to the screen center and flips y back to the downward GUI direction before
		// scaling, reversing GUIScreenToCameraScreen.
		y = -(y - (Screen.height / 2f));

		Vector2	guiVec = Vector2.zero;
		guiVec.x = x / (Screen.width / 2f) * (m_GUIScreen.x / 2);
		guiVec.y = y / (Screen.height / 2f) * (m_GUIScreen.y / 2);

		// Adds back the design center, so the screen center maps to half the design size.
		guiVec.x += (m_GUIScreenFix.x / 2);
		guiVec.y += (m_GUIScreenFix.y / 2);
		return guiVec;
	}


	/// <summary>
	/// ゲーム画面座標.
	/// GUIHorizontalSlider.
	/// </summary>
	public static float GUIScreen_HorizontalSlider(float x, float y, float w, float h, float value, float start, float end)
	{
		// Both corners are converted and the rect size is taken from their difference, so width
		// and height scale by the same factor as the position.
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		return GUI.HorizontalSlider( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), value, start, end );
	}
	
	/// <summary>
	/// ゲーム画面座標.
	/// GUIHorizontalSlider.
	/// </summary>
	public static float GUIScreen_HorizontalSlider(bool input, float x, float y, float w, float h, float value, float start, float end)
	{
		bool	bak = GUI.enabled;
		// GUI.enabled is global state. It is set only for this control and restored afterwards, so
		// disabling one control does not disable later ones.
		GUI.enabled = input;
		float	ret = GUIScreen_HorizontalSlider(x, y, w, h, value, start, end);
		GUI.enabled = bak;
		return ret;
	}

	
	/// <summary>
	/// ゲーム画面座標.
	/// GUIボタン処理.
	/// </summary>
	public static bool GUIScreen_Button(float x, float y, float w, float h, string label)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		// GUI.Button is true only on the frame the click is released over the button.
		if( GUI.Button( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label) ){
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// ゲーム画面座標.
	/// GUIボタン処理.
	/// </summary>
	public static bool GUIScreen_Button(bool input, float x, float y, float w, float h, string label)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		bool	ret = GUIScreen_Button(x, y, w, h, label);
		GUI.enabled = bak;
		return ret;
	}

	/// <summary>
	/// ゲーム画面座標.
	/// GUIボタン処理.
	/// </summary>
	public static bool GUIScreen_Button(float x, float y, float w, float h, string label, GUIStyle style)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		if( GUI.Button( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label, style) ){
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// ゲーム画面座標.
	/// GUIボタン処理.
	/// </summary>
	public static bool GUIScreen_Button(bool input, float x, float y, float w, float h, string label, GUIStyle style)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		bool	ret = GUIScreen_Button(x, y, w, h, label, style);
		GUI.enabled = bak;
		return ret;
	}

	/// <summary>
	/// ゲーム画面座標.
	/// GUIボタン処理(押し変化).
	/// </summary>
	public static bool GUIScreen_RepeatButton(float x, float y, float w, float h, string label)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		// Unlike GUI.Button, RepeatButton returns true on every frame while the button is held.
		if( GUI.RepeatButton( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label) ){
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// ゲーム画面座標.
	/// GUIボタン処理(押し変化).
	/// </summary>
	public static bool GUIScreen_RepeatButton(bool input, float x, float y, float w, float h, string label)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		bool	ret = GUIScreen_RepeatButton(x, y, w, h, label);
		GUI.enabled = bak;
		return ret;
	}

	/// <summary>
	/// ゲーム画面座標.
	/// GUIBox処理(枠).
	/// </summary>
	public static void GUIScreen_Box(float x, float y, float w, float h, string label, GUIStyle style)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		GUI.Box( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label, style);
	}

	/// <summary>
	/// ゲーム画面座標.
	/// GUIBox処理(枠).
	/// </summary>
	public static void GUIScreen_Box(float x, float y, float w, float h, string label)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		GUI.Box( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label);
	}
	/// <summary>
	/// Takes the opposite corners directly instead of a position and size.
	/// </summary>
	public static void GUIScreen_BoxRect(float left, float top, float right, float bottom, string label)
	{
		Vector2 st = GUIScreenToMainScreen(left, top);
		Vector2 ed = GUIScreenToMainScreen(right, bottom);
		GUI.Box( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label);
	}

	/// <summary>
	/// ゲーム画面座標.
	/// GUIToggle (On/Off切り替えボタン)処理.
	/// </summary>
	public static bool GUIScreen_Toggle(float x, float y, float w, float h, bool sw, string label)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		return GUI.Toggle( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), sw, label);
	}
	
	/// <summary>
	/// ゲーム画面座標.
	/// GUIToggle (On/Off切り替えボタン)処理.
	/// </summary>
	public static bool GUIScreen_Toggle(bool input, float x, float y, float w, float h, bool sw, string label)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		bool	ret = GUIScreen_Toggle(x, y, w, h, sw, label);
		GUI.enabled = bak;
		return ret;
	}

	/// <summary>
	/// ゲーム画面座標.
	/// ラベル処理.
	/// </summary>
	public static void GUIScreen_Label(float x, float y, float w, float h, string label )
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		// The skin's label style is copied so that changing alignment does not alter the shared
		// skin for other labels.
		GUIStyle	style = new GUIStyle( GUI.skin.GetStyle("label") );
		style.alignment = TextAnchor.UpperLeft;
		GUI.Label(new Rect(st.x, st.y, ed.x-st.x, ed.y-st.y), label, style);
	}
	public static void GUIScreen_CenterLabel(float x, float y, float w, float h, string label )
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		GUIStyle	style = new GUIStyle( GUI.skin.GetStyle("label") );
		// Same as GUIScreen_Label, but the text is centered in the rect.
		style.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(st.x, st.y, ed.x-st.x, ed.y-st.y), label, style);
	}
	
	/// <summary>
	/// ゲーム画面座標.
	/// ラベル処理.
	/// </summary>
	public static void GUIScreen_Label(float x, float y, float w, float h, string label, TextAnchor anchor)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		GUIStyle	style = new GUIStyle( GUI.skin.GetStyle("label") );
		style.alignment = anchor;
		GUI.Label(new Rect(st.x, st.y, ed.x-st.x, ed.y-st.y), label, style);
	}

	/// <summary>
	/// ゲーム画面座標.
	/// Toolbar処理.
	/// </summary>

	public static int GUIScreen_Toolbar(float x, float y, float w, float h, int select, string[] texts)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		return GUI.Toolbar( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), select, texts );
	}

	/// <summary>
	/// ゲーム画面座標.
	/// SelectionGrid処理.
	/// </summary>

	public static int GUIScreen_SelectionGrid(float x, float y, float w, float h, int select, string[] texts, int xcount)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		return GUI.SelectionGrid( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), select, texts, xcount );
	}

	/// <summary>
	/// ゲーム画面座標.
	/// SelectionGrid処理.
	/// </summary>
	public static int GUIScreen_SelectionGrid(bool input, float x, float y, float w, float h, int select, string[] texts, int xcount)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		int		ret = GUIScreen_SelectionGrid(x, y, w, h, select, texts, xcount);
		GUI.enabled = bak;
		return ret;
	}
	
	/// <summary>
	/// ゲーム画面座標.
	/// SelectionGrid処理.
	/// </summary>
	public static int GUIScreen_SelectionGrid(float x, float y, float w, float h, int select, string[] texts )
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		// Uses a single column, so the texts are listed one per row.
		return GUI.SelectionGrid( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), select, texts, 1 );
	}
	
	/// <summary>
	/// ゲーム画面座標.
	/// SelectionGrid処理.
	/// </summary>
	public static int GUIScreen_SelectionGrid(bool input, float x, float y, float w, float h, int select, string[] texts)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		int		ret = GUIScreen_SelectionGrid(x, y, w, h, select, texts);
		GUI.enabled = bak;
		return ret;
	}



	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static string GUIScreen_TextField(float x, float y, float w, float h, string label)
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		return GUI.TextField( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label);
	}
	
	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static string GUIScreen_TextField(bool input, float x, float y, float w, float h, string label)
	{
		bool	bak = GUI.enabled;
		GUI.enabled = input;
		string	ret = GUIScreen_TextField(x, y, w, h, label);
		GUI.enabled = bak;
		return ret;
	}

	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static bool GUIScreen_TextField(bool input, float x, float y, float w, float h, string label, string key, sysJson work, ref int value, Action<string, object> callback)
	{
		bool	dirty = false;
		float	labelW = 0;
		// The raw text is kept in work under key, so text that does not parse yet survives between
		// frames. Only when nothing is stored is it seeded from value.
		string tex = work.GetFieldString( key );
		if (string.IsNullOrEmpty(tex)) tex = value.ToString();
		int num = 0;
		if( int.TryParse(tex, out num) ){
			// value and callback change only when the text parses to a different number. For
			// example, value 5 with stored "57" calls callback(key, 57) and sets value to 57.
			if( value != num ){
				if( callback != null ){
					callback.Invoke( key, num );
				}
				value = num;
			}
			// The color stays set after return, tinting later controls in the same GUI pass: white
			// when the text parses, red when it does not.
			GUIScreen_Color(UnityEngine.Color.white);
		}else{
			GUIScreen_Color(UnityEngine.Color.red);
		}
		if( string.IsNullOrEmpty(label) == false ){
			GUIScreen_Label(x, y, 96, h, label);
			// A label takes a fixed 96 design units on the left, and the field gets the rest of w.
			labelW = 96;
		}
		string cv = GUIScreen_TextField(input, x+labelW, y, w-labelW, h, tex);
		// An edit is stored back into work and reported as dirty, but the new text is parsed only
		// on the next call. Typing "57" over "5" returns true now and updates value on the next
		// frame.
		if( cv != tex ){
			dirty = true;
			work.SetField(key, cv);
		}
		return dirty;
	}
	
	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static bool GUIScreen_TextField(bool input, float x, float y, float w, float h, string label, string key, sysJson work, ref float value, Action<string, object> callback)
	{
		bool	dirty = false;
		float	labelW = 0;
		string tex = work.GetFieldString( key );
		if (string.IsNullOrEmpty(tex)) tex = value.ToString();
		float num = 0;
		// Same flow as the int overload, but parsing a float.
		if( float.TryParse(tex, out num) ){
			if( value != num ){
				if( callback != null ){
					callback.Invoke( key, num );
				}
				value = num;
			}
			GUIScreen_Color(UnityEngine.Color.white);
		}else{
			GUIScreen_Color(UnityEngine.Color.red);
		}
		if( string.IsNullOrEmpty(label) == false ){
			GUIScreen_Label(x, y, 96, h, label);
			labelW = 96;
		}
		string cv = GUIScreen_TextField(input, x+labelW, y, w-labelW, h, tex);
		if( cv != tex ){
			dirty = true;
			work.SetField(key, cv);
		}
		return dirty;
	}
	
	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static bool GUIScreen_TextField(bool input, float x, float y, float w, float h, string label, string key, sysJson work, ref Vector2 value, Action<string, object> callback)
	{
		bool	dirty = false;
		float	labelW = 0;
		if( string.IsNullOrEmpty(label) == false ){
			GUIScreen_Label(x, y, 96, h, label);
			labelW = 96;
		}
		// The remaining width is split into two equal fields around a 16-unit ", " separator. For
		// example, w 300 with a label gives (300 - 96 - 16) / 2 = 94 per field.
		float	kugiri = (w - labelW - 16)/2;
		// Each component is buffered under its own key, key + ".x" and key + ".y", with no label;
		// dirty is true if either field was edited.
		dirty |= GUIScreen_TextField(input, x+labelW, y, kugiri, h, null, key+".x", work, ref value.x, callback);
		GUIScreen_Label(x+labelW+kugiri, y, 16, h, ", ");
		dirty |= GUIScreen_TextField(input, x+labelW+kugiri+16, y, kugiri, h, null, key+".y", work, ref value.y, callback);
		return dirty;
	}

	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static bool GUIScreen_TextField(bool input, float x, float y, float w, float h, string label, string key, sysJson work, ref Color value, Action<string, object> callback)
	{
		bool	dirty = false;
		float	labelW = 0;
		if( string.IsNullOrEmpty(label) == false ){
			GUIScreen_Label(x, y, 96, h, label);
			labelW = 96;
		}
		// The remaining width minus one 16-unit separator is split four ways, one part per
		// channel.
		float	kugiri = (w - labelW - 16)/4;
		// Channels are buffered under key + ".r", ".g", ".b" and ".a", and the callback receives
		// each channel with its suffixed key.
		dirty |= GUIScreen_TextField(input, x+labelW, y, kugiri, h, null, key+".r", work, ref value.r, callback);
		GUIScreen_Label(x+labelW+kugiri, y, 16, h, ", ");
		dirty |= GUIScreen_TextField(input, x+labelW+kugiri+16, y, kugiri, h, null, key+".g", work, ref value.g, callback);
		GUIScreen_Label(x+labelW+kugiri, y, 16, h, ", ");
		dirty |= GUIScreen_TextField(input, x+labelW+kugiri+kugiri+16, y, kugiri, h, null, key+".b", work, ref value.b, callback);
		GUIScreen_Label(x+labelW+kugiri, y, 16, h, ", ");
		dirty |= GUIScreen_TextField(input, x+labelW+kugiri+kugiri+kugiri+16, y, kugiri, h, null, key+".a", work, ref value.a, callback);
		return dirty;
	}

	/// <summary>
	/// テキストフィールド.
	/// </summary>
	public static string GUIScreen_TextFieldRect(float left, float top, float right, float bottom, string label)
	{
		Vector2 st = GUIScreenToMainScreen(left, top);
		Vector2 ed = GUIScreenToMainScreen(right, bottom);
		return GUI.TextField( new Rect( st.x, st.y, ed.x-st.x, ed.y-st.y ), label);
	}
	

	/// <summary>
	/// 座標表示.
	/// </summary>
	public static void GUIScreen_Pos(float x, float y, float w, float h, string label, Vector3 pos )
	{
		Vector2 st = GUIScreenToMainScreen(x, y);
		Vector2 ed = GUIScreenToMainScreen(x+w, y+h);
		// Each axis is shown with two decimals, for example "Pos X:1.00,Y:2.50,Z:0.00".
		string posstr = string.Format("X:{0:F2},Y:{1:F2},Z:{2:F2}", pos.x, pos.y, pos.z);
		GUI.Label(new Rect(st.x, st.y, ed.x-st.x, ed.y-st.y), label + " " + posstr);
	}
	
	/// <summary>
	/// スクロール開始.
	/// </summary>
	public static Vector2 GUIScreen_BeginScrollView(float x, float y, float w, float h, Vector2 v, float mx, float my, float mw, float mh )
	{
		Vector2 s0 = GUIScreenToMainScreen(x, y);
		Vector2 s1 = GUIScreenToMainScreen(x+w, y+h);
		Vector2 m0 = GUIScreenToMainScreen(mx, my);
		Vector2 m1 = GUIScreenToMainScreen(mx+mw, my+mh);
		// Both the visible area and the content area are converted to pixels, while the scroll
		// position v passes through unchanged in pixels. Each call needs a matching
		// GUIScreen_EndScrollView.
		return GUI.BeginScrollView( new Rect(s0.x, s0.y, s1.x-s0.x, s1.y-s0.y), v, new Rect(m0.x, m0.y, m1.x-m0.x, m1.y-m0.y ) );
	}

	/// <summary>
	/// スクロール終了.
	/// </summary>
	public static void GUIScreen_EndScrollView()
	{
		GUI.EndScrollView();
	}

	/// <summary>
	/// GUIのColor指定.
	/// </summary>
	public static void GUIScreen_Color(Color col)
	{
		// GUI.color tints all later GUI drawing until it is changed again.
		GUI.color = col;
	}

	/// <summary>
	/// 文字色の変更.
	/// </summary>
	public static void GUIScreen_SkinColor(string style, Color col)
	{
		// Changes the shared skin style itself, so every later control using that style gets the
		// new text color.
		GUIStyle	guiStyle = GUI.skin.GetStyle(style);
		guiStyle.normal.textColor = col;
	}

	/// <summary>
	/// GUIのLineHeight取得.
	/// </summary>
	public static float GUIScreen_GetLineHeight(string style)
	{
		GUIStyle	guiStyle = GUI.skin.GetStyle(style);
		// The style's pixel line height is taken as a fraction of screen height, then scaled to
		// the design height.
		float	value = (float)guiStyle.lineHeight / Screen.height;
		return m_GUIScreenFix.y * value;
	}

	public static bool GUIScreen_IsTouch(float x, float y, float w, float h, float tx, float ty)
	{
		// Converted to camera screen coordinates where y grows upward, so the top corner st has
		// the larger y.
		Vector2	st = GUIScreenToCameraScreen(x, y);
		Vector2 ed = GUIScreenToCameraScreen(x+w, y+h);
		// tx and ty must be in the same bottom-up pixel space. Points exactly on an edge count as
		// outside.
		if( st.x < tx && ed.x > tx && ed.y < ty && st.y > ty ){
			return true;
		}
		return false;
	}

	#endregion

	/// <summary>
	/// Pairs an object with a value derived from it.
	/// </summary>
	public class Work<T1, T2>
	{
		public T1	obj;
		public T2	value;
		public Work( T1 obj, T2 value )
		{
			this.obj   = obj;
			this.value = value;
		}
	}

	public class WorkList<T1, T2>
	{
		public List<Work<T1, T2>>	list = new List<Work<T1, T2>>();
		/// <summary>
		/// Calls action once per element, in array order, and stores the result beside the element;
		/// a null array throws.
		/// </summary>
		public WorkList( T1[] objs, Func<T1, T2> action )
		{
			for (int i = 0; i < objs.Length; i++) {
				list.Add( new Work<T1, T2>( objs[i], action(objs[i]) ) );
			}
		}

		public Work<T1, T2>  this[int index]
		{
			get {
				return list[index];
			}
		}

		public int	Count
		{
			get{
				return list.Count;
			}
		}

		/// <summary>
		/// Visits entries in list order and passes each entry's index along with it.
		/// </summary>
		public void Action( Action<int, Work<T1, T2>> action )
		{
			for (int i = 0; i < list.Count; i++) {
				action(i, list[i]);
			}
		}
	}
}
