/*
 * Holds the main game message data as a four-level tree decoded from a packed JSON file. A
 * CategoryTable per category maps array keys to MessageArray, each MessageArray maps set keys to
 * MessageSet, each MessageSet holds Message entries, and each Message is a list of text lines.
 * Load fetches and parses the file, then runs Decode on a worker job when a thread manager exists
 * and inline otherwise, and sets the loaded flag only at the end. Decode rebuilds the whole
 * category array itself, so it does not depend on Initialize. The static getters walk the tree
 * level by level and turn any miss into null or an empty string.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class appMessageParam {
    /// <summary>
    /// Members map one-to-one to the slots Decode fills, UI at 0 through GIMMICK at 5; MAX is the
    /// array length.
    /// </summary>
    public enum Category : int
    {
        UI,
        STAGE,
        CHARA,
        ITEM,
        ABILITY,
        GIMMICK,

        MAX,
    }

    /// <summary>
    /// One field: a key plus its ordered text lines, taken as strings from a JSON list.
    /// </summary>
    public class Message
    {
        protected string[] m_Msgs = null;
        protected string m_Id = string.Empty;

        public Message(string key, IList json)
        {
            Decode(key, json);
        }
        public string id { get { return m_Id; } }

        /// <summary>
        /// Zero when Decode got a null or empty list; in that case every GetString returns an empty
        /// string.
        /// </summary>
        public int msgNum { get { return m_Msgs == null ? 0 : m_Msgs.Length; } }

        public string GetId() { return m_Id; }
        public int GetNum() { return msgNum; }
        /// <summary>
        /// idx is zero-based; an index at or beyond msgNum returns an empty string instead of
        /// reading the array.
        /// </summary>
        public string GetString(int idx)
        {
            if (msgNum > idx && m_Msgs != null)
            {
                return m_Msgs[idx];
            }
            return string.Empty;
        }

        /// <summary>
        /// Fills format item {0} with value; for example, the line "Got {0} coins" with 5 gives
        /// "Got 5 coins".
        /// </summary>
        public string GetString(int idx, int value)
        {
            return string.Format(GetString(idx), value);
        }

        /// <summary>
        /// Replaces every "&lt;name&gt;" marker in the line with str.
        /// </summary>
        public string GetString(int idx, string str)
        {
            return GetString(idx).Replace("<name>", str);
        }

        /// <summary>
        /// The marker is replaced first and {0} is formatted second; for example, "&lt;name&gt; got
        /// {0}" with "hero" and 3 gives "hero got 3".
        /// </summary>
        public string GetString(int idx, string str, int value)
        {
            string strOut = GetString(idx).Replace("<name>", str);
            return string.Format(strOut, value);
        }

        /// <summary>
        /// Joins lines with "\n" between them and none after the last: ["A","B"] gives "A\nB", a
        /// single line comes back unchanged, and no lines give an empty string.
        /// </summary>
        public string GetString()
        {
            string result = string.Empty;
            for (int i = 0; i < msgNum; i++)
            {
                result += GetString(i);
                if (i < msgNum - 1)
                {
                    result += "\n";
                }
            }
            return result;
        }

        /// <summary>
        /// A null or empty list returns before m_Id is set, so the entry keeps an empty id and
        /// MessageSet.GetMessage by its key cannot find it. Each element is cast to string, so a
        /// non-string element throws InvalidCastException.
        /// </summary>
        public void Decode(string key, IList json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            m_Id = key;
            m_Msgs = new string[json.Count];
            for (int i = 0; i < json.Count; i++)
            {
                m_Msgs[i] = (string)json[i];
            }

        }
    }


    /// <summary>
    /// One set of fields, stored in an array in the JSON dictionary's enumeration order; lookup by
    /// key scans that array linearly.
    /// </summary>
    public class MessageSet
    {
        protected Message[] m_Datas = null;
        protected string m_Id = string.Empty;
        public MessageSet(string key, IDictionary json)
        {
            Decode(key, json);
        }
        public string id { get { return m_Id; } }

        public int dataNum { get { return m_Datas == null ? 0 : m_Datas.Length; } }

        public string GetId() { return m_Id; }
        public int GetNum() { return dataNum; }

        /// <summary>
        /// Returns the first field whose id equals key by string equality, or null if none matches.
        /// </summary>
        public Message GetMessage(string key)
        {
            if (m_Datas != null)
            {
                for (int i = 0; i < m_Datas.Length; ++i)
                {
                    if (m_Datas[i].GetId() == key)
                    {
                        return m_Datas[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Index access in decoding order; a negative or past-the-end id returns null.
        /// </summary>
        public Message GetMessage(int id)
        {
            if (m_Datas == null || id < 0 || m_Datas.Length <= id)
            {
                return null; 
            }

            if(m_Datas != null)
            {
                return m_Datas[id];
            }

            return null;
        }

        public string GetString(string key)
        {
            Message msg = GetMessage(key);
            if (msg != null)
            {
                return msg.GetString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Joins the field's lines, then replaces every "&lt;n&gt;" marker with n; a missing key
        /// gives an empty string.
        /// </summary>
        public string GetString(string key, string n)
        {
            Message msg = GetMessage(key);
            if (msg != null)
            {
                string msgChange = msg.GetString();
                return msgChange.Replace("<n>", n);
            }
            return string.Empty;
        }

        /// <summary>
        /// Each key must be a string and each value a JSON list, or the casts throw. m_Datas is
        /// sized from json.Count and filled by position as the enumerator advances.
        /// </summary>
        public void Decode(string key, IDictionary json)
        {
            if(json == null || json.Count == 0) {
				return;
			}

            m_Id = key;
            m_Datas = new Message[json.Count];
            int i = 0;
            IDictionaryEnumerator enumerator = json.GetEnumerator();
            while (enumerator.MoveNext() == true)
            {
                m_Datas[i] = new Message((string)enumerator.Key, (IList)enumerator.Value);
                i++;
            }
        }
    }

    /// <summary>
    /// A group of sets, looked up by key in a dictionary.
    /// </summary>
    public class MessageArray
    {
        private Dictionary<string, MessageSet> m_Sets = null;
        private string m_Id = string.Empty;
        public MessageArray(string key, IDictionary json)
        {
            Decode(key, json);
        }

        public string GetId() { return m_Id; }
        
        public MessageSet GetMessageSet(string key)
        {
            if (m_Sets != null)
            {
                MessageSet set = null;
                if (m_Sets.TryGetValue(key, out set) == true)
                {
                    return set;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the joined lines of field fieldKey in set key, or an empty string on any miss.
        /// </summary>
        public string GetString(string key, string fieldKey)
        {
            MessageSet msg = GetMessageSet(key);
            if (msg != null)
            {
                return msg.GetString(fieldKey);
            }
            return string.Empty;
        }

        /// <summary>
        /// A null or empty dictionary leaves m_Sets null, so every lookup returns null. The
        /// ContainsKey check keeps the first set for a key and skips any later one.
        /// </summary>
        public void Decode(string key, IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            m_Id = key;
            m_Sets = new Dictionary<string, MessageSet>();
            IDictionaryEnumerator setEnum = json.GetEnumerator();
            while (setEnum.MoveNext() == true)
            {
                string setKey = (string)setEnum.Key;
                if (m_Sets.ContainsKey(setKey) == false)
                {
                    m_Sets.Add(setKey, new MessageSet(setKey, (IDictionary)setEnum.Value));
                }
            }

        }
    }

    /// <summary>
    /// Top of the tree for one category: maps each array key to a MessageArray.
    /// </summary>
    public class CategoryTable
    {
        private Dictionary<string, MessageArray> m_Msgs = null;
		private string m_Id = string.Empty;
		
		public CategoryTable(string key, IDictionary json){
			Decode(key, json);
		}
		
		public string GetId(){	return(m_Id);	}

        public MessageArray GetMessageArray(string arrayKey)
        {
            if (m_Msgs != null)
            {
                MessageArray array = null;
                if (m_Msgs.TryGetValue(arrayKey, out array) == true)
                {
                    return array;
                }
            }
            return null;
        }

        public MessageSet GetMessageSet(string arrayKey, string setKey)
        {
            MessageArray array = GetMessageArray(arrayKey);
            if (array != null)
            {
                return array.GetMessageSet(setKey);
            }
            return null;
        }

        public Message GetMessage(string arrayKey, string setKey, string field)
        {
            MessageSet msg = GetMessageSet(arrayKey, setKey);
            if (msg != null)
            {
                return msg.GetMessage(field);
            }
            return null;
        }

        /// <summary>
        /// Unlike the other string getters, this returns null when the array or set is missing, but
        /// an empty string when only the field is missing, because that case comes from
        /// MessageSet.GetString.
        /// </summary>
        public string GetString(string arrayKey, string setKey, string field)
        {
            MessageSet msg = GetMessageSet(arrayKey, setKey);
            if (msg != null)
            {
                return msg.GetString(field);
            }
            return null;
        }

        /// <summary>
        /// Same pattern as MessageArray.Decode one level up: values must be dictionaries, the first
        /// key wins, and empty input leaves the table with no arrays.
        /// </summary>
        public void Decode(string key, IDictionary json)
        {
            if (json == null || json.Count == 0)
            {
                return;
            }

            m_Id = key;
            m_Msgs = new Dictionary<string, MessageArray>();
            IDictionaryEnumerator arrayEnum = json.GetEnumerator();
            while (arrayEnum.MoveNext() == true)
            {
                string arrayKey = (string)arrayEnum.Key;
                if (m_Msgs.ContainsKey(arrayKey) == false)
                {
                    m_Msgs.Add(arrayKey, new MessageArray(arrayKey, (IDictionary)arrayEnum.Value));
                }
            }
        }
    }
	
	/// <summary>
	/// Replaced as a whole by Decode; null before the first Decode and after Clear or Initialize.
	/// </summary>
	private static CategoryTable[] m_CategoryTable = null;

    private static bool m_Loaded = false;
    /// <summary>
    /// Set true only at the end of a successful Load or through the loaded setter. isValid can
    /// already be true while Load is still running, because Decode assigns the array before it
    /// fills the slots and before this flag is set.
    /// </summary>
    public static bool isLoaded { get { return m_Loaded; } }

	public static bool isValid { get { return (m_CategoryTable != null); } }
	
	/// <summary>
	/// Write-only; lets other code mark the data as loaded or not without running Load.
	/// </summary>
	public static bool loaded { set { m_Loaded = value; } }

	/// <summary>
	/// Clear and Initialize perform the same reset: flag off, tables dropped, and a collection in
	/// safe mode.
	/// </summary>
	public static void Clear(){
		m_Loaded = false;
		m_CategoryTable = null;
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}
	}

	public static void Initialize(){
		m_Loaded = false;
		m_CategoryTable = null;
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}
	}

	/// <summary>
	/// Reads message.txt from the pack_messages pack. On an empty text or a Decode error it logs
	/// and then yields forever, so the coroutine never ends and m_Loaded stays false.
	/// </summary>
	public static IEnumerator Load() {
        sysAssetLoader.RequestInfo req = appAsset.loader.LoadPack("pack_messages", "message.txt", null);
		while(req.isBusy == true) { yield return null; }

		MiniJSONUtil.ThreadObject decode = new MiniJSONUtil.ThreadObject();
		decode.text = req.GetText();
		if(string.IsNullOrEmpty(decode.text) == false) {
			sysThreadManager.Job job = MiniJSONUtil.DecodeThread(decode);
			if(job != null) {
				while(job.isEnd == false) { yield return null; }
			}
		} else {
			appDebugMenu.LogError("ファイルロードに失敗 > "+req.name);
			while(true) { yield return null; }
		}

		// The worker job reports through job.error; without a thread manager, Decode runs on this
		// coroutine instead.
		if(sysThreadManager.HasInstance() == true) {
			sysThreadManager.Job job = sysMonoSingleton<sysThreadManager>.instance.AddJob("message_decode", Thread_Decode, decode);
			if(job != null) {
				while(job.isEnd == false) { yield return null; }
				if(string.IsNullOrEmpty(job.error) == false) {
					appDebugMenu.LogError("message param error > "+job.error);
					while(true) { yield return null; }
				}
			}
		} else {
			string error = Decode((IDictionary)decode.obj);
			if(string.IsNullOrEmpty(error) == false) {
				appDebugMenu.LogError("message param error > "+error);
				while(true) { yield return null; }
			}
		}
		
		// The raw text is dropped before the optional collection, and the request is unloaded
		// after it.
		decode.text = null;
		if(appPlayerPrefs.GetSafeMode() == true) {
			GC.Collect();
		}
		
        req.Unload();
		
		m_Loaded = true;
		appDebugMenu.Log("message param > loaded");
	}
	
	/// <summary>
	/// Returns null before Decode has run; otherwise returns the slot for category, which Decode
	/// fills for every category.
	/// </summary>
	public static CategoryTable GetCategoryTable(Category category){
		if(m_CategoryTable != null) {
			return(m_CategoryTable[(int)category]);
		}
		return(null);
	}	

    /// <summary>
    /// Each level returns null on a miss and the next level passes it through; the string getters
    /// below turn that null into string.Empty.
    /// </summary>
    public static MessageArray GetMessageArray(Category category, string arrayKey)
    {
        if (m_CategoryTable != null)
        {
            CategoryTable table = m_CategoryTable[(int)category];
            if (table != null)
            {
                return table.GetMessageArray(arrayKey);
            }
        }

        return null;
    }

    public static MessageSet GetMessageSet(Category category, string arrayKey, string setKey)
    {
        MessageArray array = GetMessageArray(category, arrayKey);
        if (array != null)
        {
            return array.GetMessageSet(setKey);
        }
        return null;
    }

    /// <summary>
    /// keys must hold at least the array key and the set key, in that order.
    /// </summary>
    public static MessageSet GetMessageSet(Category category, string[] keys) { return GetMessageSet(category, keys[0], keys[1]); }

    public static Message GetMessage(Category category, string arrayKey, string setKey, string fieldKey)
    {
        MessageSet set = GetMessageSet(category, arrayKey, setKey);
        if (set != null)
        {
            return set.GetMessage(fieldKey);
        }

        return null;
    }

    /// <summary>
    /// line is zero-based; an out-of-range line or any missing level gives an empty string.
    /// </summary>
    public static string GetString(Category category, string arrayKey, string setKey, string fieldKey, int line)
    {
        Message msg = GetMessage(category, arrayKey, setKey, fieldKey);
        if (msg != null)
        {
            return msg.GetString(line);
        }
        return string.Empty;
    }

    public static string GetString(Category category, string arrayKey, string setKey, string fieldKey)
    {
        Message msg = GetMessage(category, arrayKey, setKey, fieldKey);
        if (msg != null)
        {
            return msg.GetString();
        }

        return string.Empty;
    }
	
	/// <summary>
	/// Worker-thread entry point; a work object that is not a ThreadObject leaves job.error
	/// untouched.
	/// </summary>
	private static void Thread_Decode(sysThreadManager.Job job) {
		MiniJSONUtil.ThreadObject decode = job.work as MiniJSONUtil.ThreadObject;
		if(decode == null) {
			return;
		}
		job.error = Decode((IDictionary)decode.obj);
		if(string.IsNullOrEmpty(job.error) == false) {
			return;
		}
	}	

	/// <summary>
	/// Returns null on success or an error text. A section that casts to null still gets a
	/// CategoryTable, just an empty one.
	/// </summary>
	public static string Decode(IDictionary json) {
		if(json == null || json.Count == 0) {
			return "decode error!";
		}
		
		//messageParamのCategoryの並びはJSONデータと完全に一致したものにならないと行けない
		m_CategoryTable = new CategoryTable[(int)Category.MAX];
		// The JSON key for UI is "Ui" while the stored id is "UI". Each index here must equal the
		// matching Category enum value.
		m_CategoryTable[0] = new CategoryTable("UI",	        (IDictionary)json["Ui"]);
        m_CategoryTable[1] = new CategoryTable("Stage",         (IDictionary)json["Stage"]);
        m_CategoryTable[2] = new CategoryTable("Chara",         (IDictionary)json["Chara"]);
        m_CategoryTable[3] = new CategoryTable("Item",          (IDictionary)json["Item"]);
        m_CategoryTable[4] = new CategoryTable("Ability",       (IDictionary)json["Ability"]);
        m_CategoryTable[5] = new CategoryTable("Gimmick",       (IDictionary)json["Gimmick"]);
		
		return(null);
	}
}
