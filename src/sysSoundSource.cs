/*
 * Holds serialized BGM, SE and VOICE sound entries and looks them up by key or by clip. Each
 * category has an inspector array and a dictionary built from it by its CreateTable method. Key
 * searches use the dictionary once it exists and otherwise scan the array, so a CreateTable call
 * after the arrays change keeps both in step. Clip searches always scan the arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[AddComponentMenu("Scripts/Sound/sysSoundSource")]
public class sysSoundSource : ScriptableObject
{
	[System.Serializable]
	public class SourceInfo
	{
		public string key = string.Empty;
		public string file = string.Empty;
		public AudioClip clip;
		/// <summary>
		/// A second clip that IsSameAudioClip also accepts; as an auto-property it is not
		/// serialized by Unity.
		/// </summary>
		public AudioClip cache { get; set; }
		public float volume = 1.0f;
		public int maxPlay = 8;
		public bool ableSameChannel;

		/// <summary>
		/// For example, file "bgm/title.ogg" gives "title".
		/// </summary>
		public string name { get { return Path.GetFileNameWithoutExtension(file); } }

		/// <summary>
		/// 対象のAudioClipがAudioSourceのものであるかのチェック
		/// </summary>
		public bool IsSameAudioClip(AudioSource asrc)
		{
			// A source with no clip never matches, even when this entry's clips are null too.
			if (asrc == null || asrc.clip == null) return false;
			if (clip != null && clip == asrc.clip)
				return true;
			
			if (cache != null && cache == asrc.clip)
				return true;
			
			return false;
		}
	}
	public SourceInfo[] BGM;
	private Dictionary<string, SourceInfo> m_TableBGM;
	public SourceInfo[] SE;
	private Dictionary<string, SourceInfo> m_TableSE;
	public SourceInfo[] VOICE;
	private Dictionary<string, SourceInfo> m_TableVOICE;

	public Dictionary<string, SourceInfo> TBL_BGM { get { return m_TableBGM; } }
	public Dictionary<string, SourceInfo> TBL_SE { get { return m_TableSE; } }
	public Dictionary<string, SourceInfo> TBL_VOICE { get { return m_TableVOICE; } }

	/// <summary>
	/// BGMテーブル作成
	/// </summary>
	public void CreateTableBGM()
	{
		// Rebuilt from scratch on each call; when keys repeat, the first array entry wins and
		// later ones are skipped rather than throwing.
		m_TableBGM = new Dictionary<string, SourceInfo>();
		foreach (SourceInfo i in BGM)
		{
			if (m_TableBGM.ContainsKey(i.key) == false)
				m_TableBGM.Add(i.key, i);
		}
	}

	/// <summary>
	/// SEテーブル作成
	/// </summary>
	public void CreateTableSE()
	{
		m_TableSE = new Dictionary<string, SourceInfo>();
		foreach (SourceInfo i in SE)
		{
			if (m_TableSE.ContainsKey(i.key) == false)
				m_TableSE.Add(i.key, i);
		}
	}

	public void CreateTableVOICE()
	{
		m_TableVOICE = new Dictionary<string, SourceInfo>();
		foreach (SourceInfo i in VOICE)
		{
			if (m_TableVOICE.ContainsKey(i.key) == false)
				m_TableVOICE.Add(i.key, i);
		}
	}

	/// <summary>
	/// テーブルからクリップ情報取得
	/// </summary>
	public SourceInfo SearchClip(SourceInfo[] tbl, AudioClip clip)
	{
		// Case-insensitive substring match, so clip "Title" matches file "Sound/title_loop.ogg";
		// the first entry whose file, or its clip's name when file is empty, contains the name is
		// returned.
		string clip_name = clip.name.ToLower();

		foreach (SourceInfo i in tbl)
		{
			string file = i.file.ToLower();
			if (string.IsNullOrEmpty(file) && i.clip != null)
				file = i.clip.name.ToLower();

			if (file.Contains(clip_name))
				return i;
		}
		return null;
	}

	/// <summary>
	/// テーブルからキー検索してクリップ情報取得
	/// </summary>
	public SourceInfo SearchClip(SourceInfo[] tbl, string key)
	{
		foreach (SourceInfo i in tbl)
		{
			if (i.key == key) return i;
		}
		return null;
	}

	public SourceInfo SearchClip(Dictionary<string, SourceInfo> tbl, string key)
	{
		SourceInfo info = null;
		// A missing key gives null instead of throwing.
		if (tbl.TryGetValue(key, out info))
		{
			return info;
		}
		return null;
	}
	
	/// <summary>
	/// クリップ情報からBGM情報取得
	/// </summary>
	public SourceInfo SearchClipBGM(AudioClip clip)
	{
		// Matches by reference, so a null argument returns the first entry with no clip.
		foreach (SourceInfo i in BGM)
		{
			if (i.clip == clip)
				return i;
		}
		return null;
	}

	/// <summary>
	/// キーからBGM情報取得
	/// </summary>
	public SourceInfo SearchClipBGM(string key)
	{
		if (string.IsNullOrEmpty(key) == false)
		{
			SourceInfo info = null;
			// Once CreateTableBGM has run, the dictionary answer is final even for an entry with
			// no clip; the array scan below runs only before that and skips entries without a
			// clip.
			if (m_TableBGM != null)
			{
				if (m_TableBGM.TryGetValue(key, out info))
				{
					return info;
				}
				return null;
			}
			foreach (SourceInfo i in BGM)
			{
				if (i.clip != null && i.key == key)
					return i;
			}
		}
		return null;
	}

	/// <summary>
	/// クリップ情報からSE情報取得
	/// </summary>
	public SourceInfo SearchClipSE(AudioClip clip)
	{
		foreach (SourceInfo i in SE)
		{
			if (i.clip == clip)
				return i;
		}
		return null;
	}

	/// <summary>
	/// キーからSE情報取得
	/// </summary>
	public SourceInfo SearchClipSE(string key)
	{
		if ( string.IsNullOrEmpty(key) == false )
		{
			SourceInfo info = null;
			// Same lookup order as the BGM key search.
			if (m_TableSE != null)
			{
				if (m_TableSE.TryGetValue(key, out info))
				{
					return info;
				}
				return null;
			}
			foreach (SourceInfo i in SE)
			{
				if (i.clip != null && i.key == key)
					return i;
			}
		}
		return null;
	}
}
