/*
 * Describes one kind of object read from MiniJSON dictionaries, with nested holders for per-level
 * stats, drop tables, asset names, voices, effects and free-form work values. Decode reads base
 * attributes, a level table, abilities, attacks and a special block, while DecodeSetting
 * separately reads the class name, gambit template, asset, sound, effect, counter and work
 * sections plus any extra dictionaries. Each ParamBase keeps the stats for one level and forwards
 * type-wide queries back to its owning appObjectData, and GetParamBase returns a stored level or
 * builds one by interpolating two stored neighbours. DropBase keeps treasure boxes of weighted
 * items, converts them to and from JSON and rolls drops. The protected virtual Create methods are
 * the points where a subclass can substitute its own nested types.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class appObjectData : appParamData
{
	/// <summary>
	/// Stats for one level of its owner, plus pass-through getters for data that is the same at
	/// every level.
	/// </summary>
	public class ParamBase : sysCheatChecker.CheckSum
	{
		/// <summary>
		/// Owning definition; every non-stat getter below reads from it, so it must be set before
		/// any of them is called.
		/// </summary>
		protected appObjectData m_Root = null;
		protected float m_Life = 0.0f;
		protected float m_Atk = 0.0f;
		protected float m_AtkGimmick = 0.0f;
		protected float m_Def = 0.0f;
		protected float m_Heal = 0.0f;
		protected float m_AtkSpeed = 0.0f;
		protected float m_MoveSpeed = 0.0f;
		/// <summary>
		/// Level this stat set belongs to; the level table in appObjectData is sorted on it.
		/// </summary>
		protected int m_Lv = 1;

		public ParamBase(appObjectData root)
		{
			this.m_Root = root;
		}

		public ParamBase(appObjectData root, IDictionary json)
		{
			this.m_Root = root;
			this.Decode(json);
		}

		public ParamBase(appObjectData root, int lv, IDictionary json)
		{
			this.m_Root = root;
			this.Decode(lv, json);
		}

		/// <summary>
		/// Builds the stats for a level between two stored levels. t is the fraction of the way
		/// from start to end: with start at level 10, end at level 20 and lv 15, t = 5 / 10 = 0.5.
		/// </summary>
		public ParamBase(appObjectData root, int lv, ParamBase start, ParamBase end)
		{
			this.m_Root = root;

			float t = (float)(lv - start.m_Lv) / (float)(end.m_Lv - start.m_Lv);

			this.Decode(lv, start, end, t);
		}

		protected virtual void Decode(IDictionary json)
		{
			// The level comes from the entry itself here and falls back to 1 when missing, unlike
			// the overload below, where the caller supplies it and any "lv" key is ignored.
			this.m_Lv = MiniJSONUtil.GetSafeInt(json, "lv", 1);

			this.m_Life       = MiniJSONUtil.GetSafeFloat(json, "life");
			this.m_Atk        = MiniJSONUtil.GetSafeFloat(json, "atk");
			// "gatk" falls back to the attack value already read, so "atk" has to be read first;
			// an entry without "gatk" has a gimmick attack equal to its attack.
			this.m_AtkGimmick = MiniJSONUtil.GetSafeFloat(json, "gatk", this.m_Atk);
			this.m_Def        = MiniJSONUtil.GetSafeFloat(json, "def");
			this.m_Heal       = MiniJSONUtil.GetSafeFloat(json, "heal");
			this.m_AtkSpeed   = MiniJSONUtil.GetSafeFloat(json, "spd");
			this.m_MoveSpeed  = MiniJSONUtil.GetSafeFloat(json, "mov");

			// Runs only after every stat is assigned, so any stat set in this method has to stay
			// above this call.
			this.CalcSum();
		}

		protected virtual void Decode(int lv, IDictionary json)
		{
			this.m_Lv = lv;

			this.m_Life       = MiniJSONUtil.GetSafeFloat(json, "life");
			this.m_Atk        = MiniJSONUtil.GetSafeFloat(json, "atk");
			this.m_AtkGimmick = MiniJSONUtil.GetSafeFloat(json, "gatk", this.m_Atk);
			this.m_Def        = MiniJSONUtil.GetSafeFloat(json, "def");
			this.m_Heal       = MiniJSONUtil.GetSafeFloat(json, "heal");
			this.m_AtkSpeed   = MiniJSONUtil.GetSafeFloat(json, "spd");
			this.m_MoveSpeed  = MiniJSONUtil.GetSafeFloat(json, "mov");

			this.CalcSum();
		}

		/// <summary>
		/// Linear interpolation per stat, rounded down to a whole number. With life 100 at start,
		/// 200 at end and t = 0.3, life is Floor(100 + 100 * 0.3) = 130; with attack 10 to 15 the
		/// same t gives Floor(11.5) = 11.
		/// </summary>
		protected virtual void Decode(int lv, ParamBase start, ParamBase end, float t)
		{
			this.m_Lv         = lv;

			this.m_Life       = Mathf.Floor(start.m_Life      + (end.m_Life      - start.m_Life)      * t);
			this.m_Atk        = Mathf.Floor(start.m_Atk       + (end.m_Atk       - start.m_Atk)       * t);
			this.m_AtkGimmick = Mathf.Floor(start.m_AtkGimmick + (end.m_AtkGimmick - start.m_AtkGimmick) * t);
			this.m_Def        = Mathf.Floor(start.m_Def       + (end.m_Def       - start.m_Def)       * t);
			this.m_Heal       = Mathf.Floor(start.m_Heal      + (end.m_Heal      - start.m_Heal)      * t);
			this.m_AtkSpeed   = Mathf.Floor(start.m_AtkSpeed  + (end.m_AtkSpeed  - start.m_AtkSpeed)  * t);
			this.m_MoveSpeed  = Mathf.Floor(start.m_MoveSpeed + (end.m_MoveSpeed - start.m_MoveSpeed) * t);

			this.CalcSum();
		}

		/// <summary>
		/// Ascending order by level, used by List.Sort when the level table is decoded.
		/// </summary>
		public static int Comparison(ParamBase a, ParamBase b)
		{
			return a.m_Lv.CompareTo(b.m_Lv);
		}

		public override string ToString()
		{
			// Values are joined with no separator, so the text only serves as a concatenated dump
			// of the fields.
			string debugText = this.m_Lv.ToString()
			+ this.m_Life.ToString()
			+ this.m_Atk.ToString()
			+ this.m_AtkGimmick.ToString()
			+ this.m_Def.ToString()
			+ this.m_Heal.ToString()
			+ this.m_AtkSpeed.ToString()
			+ this.m_MoveSpeed.ToString();

			return(debugText);
		}

		/// <summary>
		/// The getters from here down to GetPrice, and the attack, special and drop getters further
		/// on, return owner data, so every level of one object reports the same values for them.
		/// </summary>
		public virtual appObjectData root { get { return(this.m_Root); } }

		public virtual long GetExp(int lv)
		{
			return(this.m_Root.GetExp(lv));
		}

		public virtual int GetLv(long exp)
		{
			return(this.m_Root.GetLv(exp));
		}

		public virtual int GetLvMax()
		{
			return(this.m_Root.GetLvMax());
		}

		public virtual string GetId()
		{
			return(this.m_Root.GetId());
		}

		public appCommonParam.SpeciesType GetSpeciesType()
		{
			return(this.m_Root.GetSpeciesType());
		}

		public appCommonParam.WeaponType GetWeaponType()
		{
			return(this.m_Root.GetWeaponType());
		}

		public appCommonParam.AttrType GetAttrType()
		{
			return(this.m_Root.GetAttrType());
		}

		public int GetRarity()
		{
			return(this.m_Root.GetRarity());
		}

		public appCommonParam.RenderDepth GetRenderDepth()
		{
			return(this.m_Root.GetRenderDepth());
		}

		public float GetView()
		{
			return(this.m_Root.GetView());
		}

		public long GetGroupId()
		{
			return(this.m_Root.GetGroupId());
		}

		public float GetExtLifeMax()
		{
			return(this.m_Root.GetExtLifeMax());
		}

		public float GetExtAtkMax()
		{
			return(this.m_Root.GetExtAtkMax());
		}

		public float GetExtSpdMax()
		{
			return(this.m_Root.GetExtSpdMax());
		}

		public int GetCompExp()
		{
			return(this.m_Root.GetCompExp());
		}

		public int GetPrice()
		{
			return(this.m_Root.GetPrice());
		}

		/// <summary>
		/// The getters from here to GetMoveSpeed return this level's own values, stored or
		/// interpolated.
		/// </summary>
		public virtual int GetLv()
		{
			return(this.m_Lv);
		}

		public virtual float GetLife()
		{
			return(this.m_Life);
		}

		public virtual float GetAtk()
		{
			return(this.m_Atk);
		}

		public virtual float GetAtkGimmick()
		{
			return(this.m_AtkGimmick);
		}

		public virtual float GetDef()
		{
			return(this.m_Def);
		}

		public virtual float GetHeal()
		{
			return(this.m_Heal);
		}

		public virtual float GetAtkSpeed()
		{
			return(this.m_AtkSpeed);
		}

		public virtual float GetMoveSpeed()
		{
			return(this.m_MoveSpeed);
		}

		public int GetAttackCount()
		{
			return(this.m_Root.GetAttackCount());
		}

		public appAttackParam.Attack[] GetAttacks()
		{
			return(this.m_Root.GetAttacks());
		}

		public appAttackParam.ChargeInfo GetChargeInfo()
		{
			return(this.m_Root.GetChargeInfo());
		}

		public appSpecialParam GetSpecialParam()
		{
			return(this.m_Root.GetSpecialParam());
		}

		public appObjectData.DropBase GetDropBase()
		{
			return(this.m_Root.GetDropBase());
		}
	}

	/// <summary>
	/// Treasure boxes an object can drop, each holding weighted items.
	/// </summary>
	public class DropBase : sysCheatChecker.CheckSum
	{
		/// <summary>
		/// One possible drop; weight is its relative chance inside its box, and type, id and cnt
		/// say what is given and how many.
		/// </summary>
		public class Item
		{
			public int weight;
			public appCommonParam.ItemType type;
			public long id;
			public int cnt;
		};

		/// <summary>
		/// A box with its own drop probability out of the 0 to 1000 roll used by GetDrops and the
		/// items it can yield.
		/// </summary>
		public class Box
		{
			public appCommonParam.TreasureBoxType type;
			public int area;
			public int rank;
			public int prob;
			public Item[] items;

			public void Clear()
			{
				this.items = null;
			}

			/// <summary>
			/// Grows the array by exactly one slot per call, so each add copies every existing
			/// entry.
			/// </summary>
			public void AddItem(Item item)
			{
				if(this.items == null)
				{
					this.items = new Item[1];
				}
				else
				{
					System.Array.Resize(ref this.items, this.items.Length + 1);
				}

				this.items[this.items.Length-1] = item;
			}

			/// <summary>
			/// Removes only the first entry that is the same object reference, shifts the later
			/// ones down one place and shrinks the array by one; an item that is absent leaves the
			/// array as it was.
			/// </summary>
			public void RemoveItem(Item item)
			{
				if(this.items == null)
				{
					return;
				}

				for(int i=0; i<this.items.Length; i++)
				{
					if(this.items[i] == item)
					{
						for(int j=i; j<this.items.Length-1; j++)
						{
							this.items[j] = this.items[j+1];
						}

						System.Array.Resize(ref this.items, this.items.Length - 1);

						return;
					}
				}
			}

			/// <summary>
			/// Weighted pick over all items using each item's weight, with the caller's random
			/// source so results follow that generator. items is read without a null check, so the
			/// box must already hold items.
			/// </summary>
			public Item GetDrop(sysRandom random)
			{
				sysProbSelector<Item> selector = new sysProbSelector<Item>(null);

				selector.Initialize();
				selector.SetRandom(random);

				for(int i=0; i<this.items.Length; i++)
				{
					selector.Add(this.items[i], this.items[i].weight);
				}

				return(selector.Select());
			}
		};

		/// <summary>
		/// Starts as an empty array so loops over it work before any decode; Add still handles a
		/// null value.
		/// </summary>
		protected Box[] m_Boxes = new Box[]{};

		public DropBase(IList json)
		{
			this.Decode(json);
		}

		public void Clear()
		{
			this.m_Boxes = new Box[]{};
		}

		public void Add(Box box)
		{
			if(this.m_Boxes == null)
			{
				this.m_Boxes = new Box[1];
			}
			else
			{
				System.Array.Resize(ref this.m_Boxes, this.m_Boxes.Length + 1);
			}

			this.m_Boxes[this.m_Boxes.Length-1] = box;
		}

		public void Remove(Box box)
		{
			if(this.m_Boxes == null)
			{
				return;
			}

			for(int i=0; i<this.m_Boxes.Length; i++)
			{
				if(this.m_Boxes[i] == box)
				{
					for(int j=i; j<this.m_Boxes.Length-1; j++)
					{
						this.m_Boxes[j] = this.m_Boxes[j+1];
					}

					System.Array.Resize(ref this.m_Boxes, this.m_Boxes.Length - 1);

					return;
				}
			}
		}

		/// <summary>
		/// Writes each box as an object with type, area, rank, prob and an items array, using the
		/// same keys the Decode overloads read.
		/// </summary>
		public sysJson Encode()
		{
			sysJson json = new sysJson(sysJson.Type.ARRAY);

			for(int i=0; i<this.m_Boxes.Length; i++)
			{
				Box box = this.m_Boxes[i];

				sysJson items = new sysJson(sysJson.Type.ARRAY);
				for(int j=0; j<box.items.Length; j++)
				{
					Item item = box.items[j];
					
					sysJson field = new sysJson(sysJson.Type.OBJECT);

					// Every item is checked before it is written. Weight, type and count must be
					// positive, and id must be positive unless the type is MONEY, COIN,
					// CRYSTAL_SHARD or CRYSTAL. A single bad item logs an error and makes the
					// whole result null, dropping anything already built.
					if(item.weight <= 0)
					{
						Debug.LogError("appObjectData.Encode エラー : オブジェクトエンコード時に不正な値が見つかりました。\nm_Boxes["+i+"].items["+j+"].weight が不正(weight = "+item.weight+")");
						return(null);
					}

					if(item.type <= 0)
					{
						Debug.LogError("appObjectData.Encode エラー : オブジェクトエンコード時に不正な値が見つかりました。\nm_Boxes["+i+"].items["+j+"].type が不正(type = "+item.type+")");
						return(null);
					}

					if(item.type != appCommonParam.ItemType.MONEY &&
					   item.type != appCommonParam.ItemType.COIN &&
					   item.type != appCommonParam.ItemType.CRYSTAL_SHARD &&
					   item.type != appCommonParam.ItemType.CRYSTAL &&
					   item.id <= 0)
					{
						Debug.LogError("appObjectData.Encode エラー : オブジェクトエンコード時に不正な値が見つかりました。\nm_Boxes["+i+"].items["+j+"].id が不正(id = "+item.id+")");
						return(null);
					}

					if(item.cnt <= 0)
					{
						Debug.LogError("appObjectData.Encode エラー : オブジェクトエンコード時に不正な値が見つかりました。\nm_Boxes["+i+"].items["+j+"].cnt が不正(cnt = "+item.cnt+")");
						return(null);
					}

					field.AddField("weight",    item.weight);
					field.AddField("item_type", (int)item.type);
					field.AddField("item_id",   item.id);
					field.AddField("cnt",       item.cnt);

					items.Add(field);
				}

				// Boxes that produced no items are left out of the output rather than written with
				// an empty list.
				if(items.count > 0)
				{
					sysJson content = new sysJson(sysJson.Type.OBJECT);

					content.AddField("type", (int)box.type);
					content.AddField("area", box.area);
					content.AddField("rank", box.rank);
					content.AddField("prob", box.prob);
					content.AddField("items", items);

					json.Add(content);
				}
			}

			return(json);
		}

		/// <summary>
		/// Replaces the whole box list with the parsed boxes. A null or empty input returns early
		/// and keeps the current boxes, and entries with a missing or empty items list are skipped.
		/// </summary>
		public void Decode(IList json)
		{
			if(json == null || json.Count == 0)
			{
				return;
			}

			List<Box> list = new List<Box>();

			for(int i=0; i<json.Count; i++)
			{
				// Each entry is cast straight to a dictionary, so every element of the list must
				// be a JSON object.
				IDictionary content = (IDictionary)json[i];

				IList items = MiniJSONUtil.GetSafeList(content, "items");
				if(items == null || items.Count == 0)
				{
					continue;
				}

				List<Item> itemList = new List<Item>();
				for(int j=0; j<items.Count; j++)
				{
					IDictionary field = (IDictionary)items[j];

					Item item = new Item();

					item.weight = MiniJSONUtil.GetSafeInt (field, "weight");
					item.type   = (appCommonParam.ItemType)MiniJSONUtil.GetSafeInt(field, "item_type");
					item.id     = MiniJSONUtil.GetSafeLong(field, "item_id");
					item.cnt    = MiniJSONUtil.GetSafeInt (field, "cnt");

					itemList.Add(item);
				}

				if(itemList.Count > 0)
				{
					Box box = new Box();

					box.type  = (appCommonParam.TreasureBoxType)MiniJSONUtil.GetSafeInt(content, "type");
					box.area  = MiniJSONUtil.GetSafeInt (content, "area");
					box.rank  = MiniJSONUtil.GetSafeInt (content, "rank");
					box.prob  = MiniJSONUtil.GetSafeInt (content, "prob");
					box.items = itemList.ToArray();

					list.Add(box);
				}
			}

			this.m_Boxes = list.ToArray();
		}

		/// <summary>
		/// Same parsing as the IList overload but over sysJson, walking entries through dict and
		/// reading fields with the GetField helpers.
		/// </summary>
		public void Decode(sysJson json)
		{
			if(json == null || json.count == 0)
			{
				return;
			}

			List<Box> list = new List<Box>();

			foreach(KeyValuePair<string, sysJson> kvp in json.dict)
			{
				sysJson content = kvp.Value;

				sysJson items = content.GetField("items");
				if(items == null || items.count == 0)
				{
					continue;
				}

				List<Item> itemList = new List<Item>();
				foreach(KeyValuePair<string, sysJson> kvp2 in items.dict)
				{
					sysJson field = kvp2.Value;

					Item item = new Item();

					item.weight = field.GetFieldInt  ("weight");
					item.type   = (appCommonParam.ItemType)field.GetFieldInt("item_type");
					item.id     = field.GetFieldLong ("item_id");
					item.cnt    = field.GetFieldInt  ("cnt");

					itemList.Add(item);
				}

				if(itemList.Count > 0)
				{
					Box box = new Box();

					box.type  = (appCommonParam.TreasureBoxType)content.GetFieldInt("type");
					box.area  = content.GetFieldInt("area");
					box.rank  = content.GetFieldInt("rank");
					box.prob  = content.GetFieldInt("prob");
					box.items = itemList.ToArray();

					list.Add(box);
				}
			}

			this.m_Boxes = list.ToArray();
		}

		/// <summary>
		/// Concatenates prob and type of each box followed by every item's weight, type, id and
		/// count, with no separators.
		/// </summary>
		public override string ToString()
		{
			string content = string.Empty;

			for(int i=0; i<this.m_Boxes.Length; i++)
			{
				Box box = this.m_Boxes[i];

				content += box.prob.ToString() + box.type.ToString();

				for(int j=0; j<box.items.Length; j++)
				{
					Item item = box.items[j];

					content += item.weight.ToString() + item.type.ToString() + item.id.ToString() + item.cnt.ToString();
				}
			}

			return(content);
		}

		public Box[] GetBoxes()
		{
			return(this.m_Boxes);
		}

		public Box GetBox(int index)
		{
			return(this.m_Boxes[index]);
		}

		/// <summary>
		/// Rolls every box on its own against its prob and returns the boxes that pass the roll and
		/// the type filter, or null when none pass.
		/// </summary>
		public Box[] GetDrops(sysRandom random, appCommonParam.DropType dropType)
		{
			List<Box> list = new List<Box>();

			for(int i=0; i<this.m_Boxes.Length; i++)
			{
				Box box = this.m_Boxes[i];

				// The roll is drawn before the type filter, so boxes of the wrong type still use
				// up a number from the random source.
				int rand = random.Range(0, 1000);
				
				// A box passes when its prob is at least the roll, so a prob of 250 passes on any
				// roll from 0 to 250.
				if(box.prob >= rand)
				{
					// DEAD keeps only BOX01 and BOX02, DAMAGE keeps only the two damage box types,
					// and any other drop type keeps every box that passed.
					if(dropType == appCommonParam.DropType.DEAD)
					{
						if(box.type != appCommonParam.TreasureBoxType.BOX01 &&
						   box.type != appCommonParam.TreasureBoxType.BOX02)
						{
							continue;
						}
					}
					else if(dropType == appCommonParam.DropType.DAMAGE)
					{
						if(box.type != appCommonParam.TreasureBoxType.DAMAGE_BOX_NORMAL &&
						   box.type != appCommonParam.TreasureBoxType.DAMAGE_BOX_RARE)
						{
							continue;
						}
					}

					list.Add(box);
				}
			}

			if(list.Count == 0)
			{
				return(null);
			}

			if(dropType == appCommonParam.DropType.DEAD)
			{
				// No operation
			}
			else if(dropType == appCommonParam.DropType.DAMAGE)
			{
				// For damage drops only one passing box is kept, chosen with equal chance from
				// those that passed.
				int index = random.Range(0, list.Count);

				Box box = list[index];

				list.Clear();
				list.Add(box);
			}

			return(list.ToArray());
		}
	}

	/// <summary>
	/// File, object, model and icon names plus a scale, read from the asset section of the
	/// settings.
	/// </summary>
	public class AssetBase
	{
		private string   m_FileName    = null;
		private string   m_ObjectName  = null;
		private string[] m_ModelName   = null;
		private string[] m_DeadModelName = null;
		private string   m_IconName    = null;
		/// <summary>
		/// Stays zero if Decode returns early on empty input; after a normal decode a missing "scl"
		/// gives Vector3.one instead.
		/// </summary>
		private Vector3  m_Scl         = Vector3.zero;

		public AssetBase(IDictionary json)
		{
			this.Decode(json);
		}

		public string GetFileName()
		{
			return(this.m_FileName);
		}

		public string GetObjectName()
		{
			return(this.m_ObjectName);
		}

		public string[] GetModelNames()
		{
			return(this.m_ModelName);
		}

		public string[] GetDeadModelNames()
		{
			return(this.m_DeadModelName);
		}

		public string GetIconName()
		{
			return(this.m_IconName);
		}

		public Vector3 GetScl()
		{
			return(this.m_Scl);
		}

		public string GetModelName(int n)
		{
			// Returns null when no models were read or n is past the end.
			return(this.m_ModelName != null && n < this.m_ModelName.Length ? this.m_ModelName[n] : null);
		}

		public string GetDeadModelName(int n)
		{
			return(this.m_DeadModelName != null && n < this.m_DeadModelName.Length ? this.m_DeadModelName[n] : null);
		}

		/// <summary>
		/// Model lists are stored only when present and non-empty, so an empty "model" or "dmodel"
		/// list leaves the matching array null.
		/// </summary>
		public void Decode(IDictionary json)
		{
			if(json == null || json.Count == 0)
			{
				return;
			}

			this.m_FileName   = MiniJSONUtil.GetSafeString(json, "file");
			this.m_ObjectName = MiniJSONUtil.GetSafeString(json, "obj");
			this.m_IconName   = MiniJSONUtil.GetSafeString(json, "icon");
			this.m_Scl        = MiniJSONUtil.GetSafeVector3(json, "scl", Vector3.one);

			IList models = MiniJSONUtil.GetSafeList(json, "model");
			if(models != null && models.Count > 0)
			{
				this.m_ModelName = new string[models.Count];

				for(int i=0; i<models.Count; i++)
				{
					this.m_ModelName[i] = MiniJSONUtil.GetSafeString(models, i);
				}
			}

			models = MiniJSONUtil.GetSafeList(json, "dmodel");
			if(models != null && models.Count > 0)
			{
				this.m_DeadModelName = new string[models.Count];

				for(int i=0; i<models.Count; i++)
				{
					this.m_DeadModelName[i] = MiniJSONUtil.GetSafeString(models, i);
				}
			}
		}


		public sysJson Encode()
		{
			return null;
		}
	}

	/// <summary>
	/// Voice names and a list of work strings, read from the sound section of the settings.
	/// </summary>
	public class SoundBase
	{
		private string m_VoiceSS = null;
		private string m_VoiceDmg = null;
		private string m_VoiceWin = null;
		private string m_VoiceRev = null;
		private string[] m_Works = null;

		public SoundBase(IDictionary json)
		{
			this.Decode(json);
		}

		public string GetVoiceSS()
		{
			return this.m_VoiceSS;
		}

		public string GetVoiceDmg()
		{
			return this.m_VoiceDmg;
		}

		public string GetVoiceWin()
		{
			return this.m_VoiceWin;
		}

		public string GetVoiceRev()
		{
			return this.m_VoiceRev;
		}

		/// <summary>
		/// Returns null when no works were read or i is past the end.
		/// </summary>
		public string GetWork( int i )
		{
			return(this.m_Works != null && i<this.m_Works.Length?this.m_Works[i]:null);
		}


		public void Decode(IDictionary json)
		{
			if(json == null || json.Count == 0)
			{
				return;
			}

			this.m_VoiceSS = MiniJSONUtil.GetSafeString( json, "voice_ss" );
			this.m_VoiceDmg = MiniJSONUtil.GetSafeString( json, "voice_dmg" );
			this.m_VoiceWin = MiniJSONUtil.GetSafeString( json, "voice_win" );
			this.m_VoiceRev = MiniJSONUtil.GetSafeString( json, "voice_rev" );

			// Unlike the model lists in AssetBase, an empty "works" list still creates an array,
			// just a zero-length one.
			IList works = MiniJSONUtil.GetSafeList(json, "works" );
			if( works != null ){
				this.m_Works = new string[works.Count];
				for( int i=0; i<works.Count; i++ ){
					this.m_Works[i] = MiniJSONUtil.GetSafeString( works, i );
				}
			}

		}


		public sysJson Encode()
		{
			return null;
		}
	}

	/// <summary>
	/// Effect names stored under one key of the effect section; the key's hash is cached so lookups
	/// compare integers instead of strings.
	/// </summary>
	public class EffectBase
	{
		private string m_Id = null;
		private int m_IdHash = -1;
		private string[] m_EffectName = null;

		public EffectBase(string id, IDictionary json)
		{
			this.m_Id = id;
			this.m_IdHash = id.GetHashCode();
			this.Decode(json);
		}

		public string GetId()
		{
			return(this.m_Id);
		}
		public int GetIdHash()
		{
			return(this.m_IdHash);
		}

		public string[] GetEffectNames()
		{
			return(this.m_EffectName);
		}


		public void Decode(IDictionary json)
		{
			if(json == null || json.Count == 0)
			{
				return;
			}

			IList effects = MiniJSONUtil.GetSafeList(json, "effect" );
			if( effects != null && effects.Count > 0 ){
				this.m_EffectName = new string[effects.Count];
				for( int i=0; i<effects.Count; i++ ){
					this.m_EffectName[i] = MiniJSONUtil.GetSafeString( effects, i );
				}
			}

		}


		public sysJson Encode()
		{
			return null;
		}
	}

	/// <summary>
	/// String key and value pairs copied from the work section of the settings.
	/// </summary>
	public class Work
	{
		private Dictionary<string, string> m_Values = null;
		
		public Work(IDictionary json)
		{
			this.Decode(json);
		}
		
		public int GetValueCount()
		{
			return(this.m_Values != null ? this.m_Values.Count : 0);
		}
		
		/// <summary>
		/// Returns null both when nothing was decoded and when the key is absent.
		/// </summary>
		public string GetValue(string key)
		{
			if(this.m_Values != null)
			{
				string val = null;
				if(this.m_Values.TryGetValue(key, out val))
				{
					return(val);
				}
			}
			
			return(null);
		}
		
		/// <summary>
		/// Each value is cast to string, so every value in the section must be a string or null or
		/// the cast throws. The dictionary is created lazily, so an empty section leaves
		/// GetValueCount at 0.
		/// </summary>
		public void Decode(IDictionary json)
		{
			if(json == null || json.Count == 0)
			{
				return;
			}
			
			IDictionaryEnumerator it = json.GetEnumerator();
			while(it.MoveNext())
			{
				if(this.m_Values == null)
				{
					this.m_Values = new Dictionary<string, string>();
				}
				
				string key = (string)it.Key;
				string val = (string)it.Value;
				
				// A key that already exists keeps its first value, so calling Decode again only
				// adds new keys and never overwrites.
				if(!this.m_Values.ContainsKey(key))
				{
					this.m_Values.Add(key, val);
				}
			}
		}
		
		
		public sysJson Encode()
		{
			return null;
		}
	}

	protected appGambit.Template				m_GambitTemplate    = appGambit.Template.NONE;
	protected appCommonParam.SpeciesType		m_SpeciesType       = 0;
	protected appCommonParam.WeaponType			m_WeaponType        = 0;
	protected appCommonParam.AttrType			m_AttrType          = 0;
	protected int								m_Rarity            = 1;
	protected appCommonParam.RenderDepth		m_RenderDepth       = 0;
	protected float								m_View              = 0.0f;
	protected long								m_GroupId           = 0;
	protected float								m_ExtLifeMax        = 0.0f;
	protected float								m_ExtAtkMax         = 0.0f;
	protected float								m_ExtSpdMax         = 0.0f;
	protected int								m_CompExp           = 0;
	protected int								m_Price             = 0;
	/// <summary>
	/// Level table sorted by ascending level; when set it holds at least one entry, since it is
	/// only assigned from a non-empty list.
	/// </summary>
	protected ParamBase[]						m_Params            = null;
	protected appAbility.Type[]					m_Abilitys          = null;
	protected appAttackParam.Attack[]			m_Attacks           = null;
	protected appAttackParam.ChargeInfo			m_ChargeInfo        = null;
	protected appSpecialParam					m_SpecialParam      = null;
	protected DropBase							m_DropBase          = null;
	private AssetBase							m_AssetBase         = null;
	private SoundBase							m_SoundBase         = null;
	private EffectBase[]						m_EffectBase        = null;
	private Work								m_Work              = null;
	/// <summary>
	/// Extra dictionaries from the settings whose keys are not handled by name, kept in the order
	/// they were enumerated.
	/// </summary>
	private object[]							m_Settings          = null;
	protected appAttackCountParam				m_AttackCountParam  = null;
	/// <summary>
	/// Suffix appended to a type name by GetClassType; empty means the default type is used.
	/// </summary>
	protected string							m_ClassName         = string.Empty;

	public appObjectData(int index, string key) : base(index, key)
	{
	}

	public string GetClassName()
	{
		return(this.m_ClassName);
	}

	public appGambit.Template GetGambitTemplate()
	{
		return(this.m_GambitTemplate);
	}

	public appCommonParam.SpeciesType GetSpeciesType()
	{
		return(this.m_SpeciesType);
	}

	public appCommonParam.WeaponType GetWeaponType()
	{
		return(this.m_WeaponType);
	}

	public appCommonParam.AttrType GetAttrType()
	{
		return(this.m_AttrType);
	}

	public int GetRarity()
	{
		return(this.m_Rarity);
	}

	public appCommonParam.RenderDepth GetRenderDepth()
	{
		return(this.m_RenderDepth);
	}

	public float GetView()
	{
		return(this.m_View);
	}

	public long GetGroupId()
	{
		return(this.m_GroupId);
	}

	public float GetExtLifeMax()
	{
		return(this.m_ExtLifeMax);
	}

	public float GetExtAtkMax()
	{
		return(this.m_ExtAtkMax);
	}

	public float GetExtSpdMax()
	{
		return(this.m_ExtSpdMax);
	}

	public int GetCompExp()
	{
		return(this.m_CompExp);
	}

	public int GetPrice()
	{
		return(this.m_Price);
	}

	public string comment
	{
		get;
		set;
	}

	/// <summary>
	/// With a class name set, looks up a type named by appending it to the default type's short
	/// name, in the assembly that holds this object's runtime type; Assembly.GetType returns null
	/// when no such type exists. With no class name the default type is returned unchanged.
	/// </summary>
	public System.Type GetClassType(System.Type defaultType)
	{
		return(!string.IsNullOrEmpty(this.m_ClassName)
			 ? this.GetType().Assembly.GetType(defaultType.Name+this.m_ClassName)
			 : defaultType);
	}

	protected virtual ParamBase CreateParam(IDictionary json)
	{
		return(new ParamBase(this, json));
	}

	protected virtual ParamBase CreateParam(int lv, IDictionary json)
	{
		return(new ParamBase(this, lv, json));
	}

	protected virtual ParamBase CreateParam(int lv, ParamBase start, ParamBase end)
	{
		return(new ParamBase(this, lv, start, end));
	}

	/// <summary>
	/// Base versions give 0 experience for any level and level 1 for any experience; ParamBase
	/// forwards to these through its virtual methods.
	/// </summary>
	public virtual long GetExp(int level)
	{
		return(0);
	}

	public virtual int GetLv(long exp)
	{
		return(1);
	}

	/// <summary>
	/// Relies on the level table being sorted ascending, so the last entry has the highest level;
	/// returns 0 when no levels were decoded.
	/// </summary>
	public int GetLvMax()
	{
		if(this.m_Params == null)
		{
			return(0);
		}

		return(this.m_Params[this.m_Params.Length - 1].GetLv());
	}

	/// <summary>
	/// Returns the stored entry for a level, or an interpolated new one for a level between two
	/// stored ones. With stored levels 1, 10 and 20, lv 15 stops the backward search at level 10
	/// and blends 10 and 20 with t = 0.5; lv 25 is clamped to 20 and returns that stored entry.
	/// </summary>
	public ParamBase GetParamBase(int lv)
	{
		if(this.m_Params == null)
		{
			appDebugMenu.LogError("レベルパラメータが存在しません > "+this.GetId());
			return(null);
		}

		// Any level at or below 1 gets the first entry, whatever level that entry holds.
		if(lv <= 1)
		{
			return(this.m_Params[0]);
		}
		else if(lv > this.GetLvMax())
		{
			lv = this.GetLvMax();
		}

		int index = this.m_Params.Length - 1;

		for(; index>=0; index--)
		{
			if(lv >= this.m_Params[index].GetLv())
			{
				break;
			}
		}

		// A negative index means lv is below the first stored level, for example 3 when the table
		// starts at 5, and the first entry is returned as is.
		if(index < 0)
		{
			return(this.m_Params[0]);
		}
		else if(this.m_Params[index].GetLv() == lv)
		{
			return(this.m_Params[index]);
		}

		// A new object is built on every call for an unstored level, so callers get a fresh
		// instance each time. index + 1 exists here because lv was clamped to the top level and
		// only a stored level below lv gets this far.
		ParamBase param = this.CreateParam(lv, this.m_Params[index], this.m_Params[index+1]);

		return(param);
	}

	public appAbility.Type[] GetAbilitys()
	{
		return(this.m_Abilitys);
	}

	public int GetAttackCount()
	{
		return(this.m_Attacks != null ? this.m_Attacks.Length : 0);
	}

	public appAttackParam.Attack[] GetAttacks()
	{
		return(this.m_Attacks);
	}

	public appAttackParam.ChargeInfo GetChargeInfo()
	{
		return(this.m_ChargeInfo);
	}

	protected virtual appAttackParam.Attack CreateAttack(IDictionary json)
	{
		return(new appAttackParam.Attack(json));
	}

	/// <summary>
	/// Linear search returning the first attack whose name matches exactly, or null.
	/// </summary>
	public virtual appAttackParam.Attack GetAttack(string name)
	{
		if(this.m_Attacks != null)
		{
			for(int i=0; i<this.m_Attacks.Length; i++)
			{
				if(this.m_Attacks[i].name == name)
				{
					return(this.m_Attacks[i]);
				}
			}
		}

		return(null);
	}

	protected virtual appAttackParam.ChargeInfo CreateChargeInfo(IDictionary json)
	{
		return(new appAttackParam.ChargeInfo(json));
	}

	public appSpecialParam GetSpecialParam()
	{
		return(this.m_SpecialParam);
	}

	protected virtual appSpecialParam CreateSpecial(IDictionary json)
	{
		return(new appSpecialParam(json));
	}

	public DropBase GetDropBase()
	{
		return(this.m_DropBase);
	}

	protected virtual DropBase CreateDrop(IList json)
	{
		return(new DropBase(json));
	}

	protected virtual AssetBase CreateAsset( IDictionary json ){
		return( new AssetBase( json ) );
	}
	
	public AssetBase GetAsset()
	{
		if(this.m_AssetBase != null)
		{
			return(this.m_AssetBase);
		}
		
		return null;
	}

	protected virtual SoundBase CreateSound( IDictionary json ){
		return( new SoundBase( json ) );
	}

	public SoundBase GetSound()
	{
		return( this.m_SoundBase );
	}

	protected virtual EffectBase CreateEffect( string key, IDictionary json ){
		return( new EffectBase( key, json ) );
	}
	
	/// <summary>
	/// Compares the hash of id with each effect's cached hash and returns the first match.
	/// </summary>
	public EffectBase GetEffect(string id)
	{
		if(this.m_EffectBase != null)
		{
			int idHash = id.GetHashCode();
			for(int i=0; i<this.m_EffectBase.Length; i++)
			{
				if(this.m_EffectBase[i].GetIdHash() == idHash)
				{
					return(this.m_EffectBase[i]);
				}
			}
		}

		return null;
	}

	protected virtual Work CreateWork(IDictionary json)
	{
		return ( new Work( json ) );
	}

	public Work GetWork()
	{
		return ( this.m_Work );
	}

	public int GetSettingNum()
	{
		return(this.m_Settings != null ? this.m_Settings.Length : 0);
	}

	public object GetSettingData(int index)
	{
		return(index>=0 && index<this.m_Settings.Length ? this.m_Settings[index] : null);
	}

	public object[] GetSettingDatas()
	{
		return(this.m_Settings);
	}

	public appAttackCountParam GetAttackCountParam()
	{
		return(this.m_AttackCountParam);
	}

	protected virtual appAttackCountParam CreateAttackCount(IList json)
	{
		return(new appAttackCountParam(json));
	}

	/// <summary>
	/// Reads the settings dictionary one key at a time. Known keys fill the class name, gambit
	/// template, asset, sound, effects, count display and work, and any other key whose value is a
	/// dictionary is kept in the settings list. Returns false and changes nothing on null or empty
	/// input.
	/// </summary>
	public virtual bool DecodeSetting(IDictionary json)
	{
		if(json == null || json.Count == 0)
		{
			return false;
		}
		
		IDictionary dict = null;
		IList list = null;
		List<object> settings = new List<object>();
		
		IDictionaryEnumerator it = json.GetEnumerator();
		while(it.MoveNext())
		{
			string key = (string)it.Key;
			
			// This "base" entry supplies only the class name and gambit template; Decode reads the
			// other "base" fields from its own input.
			if(key == "base")
			{
				dict = (IDictionary)it.Value;
				this.m_ClassName = MiniJSONUtil.GetSafeString(dict, "class");
				this.m_GambitTemplate = appGambit.GetTemplate(MiniJSONUtil.GetSafeString(dict, "gambit"));
			}
			else if( key == "asset" ){
				this.m_AssetBase = CreateAsset((IDictionary)it.Value);
			}
			else if( key == "sound" ){
				this.m_SoundBase = CreateSound((IDictionary)it.Value);
			}
			else if( key == "effect" ){
				dict = (IDictionary)it.Value;
				// One EffectBase is made per entry of the effect section, each keeping its key as
				// its id.
				List<EffectBase> list2 = new List<EffectBase>();
				IDictionaryEnumerator itEffect = dict.GetEnumerator();
				while( itEffect.MoveNext() ){
					list2.Add( CreateEffect((string)itEffect.Key, (IDictionary)itEffect.Value) );
				}

				this.m_EffectBase = list2.ToArray();
			}
			else if(key == "cntDisp")
			{
				list = (IList)it.Value;
				
				if(list != null && list.Count > 0)
				{
					this.m_AttackCountParam = this.CreateAttackCount(list);
				}
			}
			else if(key == "work")
			{
				this.m_Work = this.CreateWork((IDictionary)it.Value);
			}
			else
			{
				// Values that are not dictionaries, such as plain numbers or lists under unknown
				// keys, are ignored.
				System.Type type = it.Value.GetType();
				
				if(type == MiniJSONUtil.TYPE_DICTIONARY)
				{
					settings.Add(it.Value);
				}
			}
		}
		
		// Overwritten on every successful call, so settings from an earlier call are discarded.
		this.m_Settings = settings.ToArray();
		
		return(true);
	}

	/// <summary>
	/// The base decode must succeed first; when it returns false nothing else is read and false is
	/// returned. Sections that are missing or empty leave their fields at their current values.
	/// </summary>
	public override bool Decode(IDictionary json)
	{
		if(!base.Decode(json))
		{
			return(false);
		}

		IDictionary dict = null;
		IList       list = null;

		this.comment = MiniJSONUtil.GetSafeString(json, "desc");

		dict = MiniJSONUtil.GetSafeDictionary(json, "base");
		if(dict != null && dict.Count > 0)
		{
			this.m_SpeciesType     = (appCommonParam.SpeciesType)MiniJSONUtil.GetSafeInt(dict, "species", 0);
			this.m_WeaponType      = (appCommonParam.WeaponType)MiniJSONUtil.GetSafeInt(dict, "wep", 0);
			this.m_AttrType        = (appCommonParam.AttrType)MiniJSONUtil.GetSafeInt(dict, "attr", 0);
			this.m_Rarity          = MiniJSONUtil.GetSafeInt(dict, "rare", 1);
			this.m_RenderDepth     = (appCommonParam.RenderDepth)MiniJSONUtil.GetSafeInt(dict, "pri", 0);
			// A missing view value defaults to 6 and a missing rarity to 1; the other base fields
			// default to 0.
			this.m_View            = MiniJSONUtil.GetSafeFloat(dict, "view", 6.0f);
			this.m_GroupId         = MiniJSONUtil.GetSafeLong(dict, "group_id", 0);
			this.m_ExtLifeMax      = MiniJSONUtil.GetSafeFloat(dict, "ext_life_max", 0.0f);
			this.m_ExtAtkMax       = MiniJSONUtil.GetSafeFloat(dict, "ext_atk_max", 0.0f);
			this.m_ExtSpdMax       = MiniJSONUtil.GetSafeFloat(dict, "ext_spd_max", 0.0f);
			this.m_CompExp         = MiniJSONUtil.GetSafeInt (dict, "comp_exp", 0);
			this.m_Price           = MiniJSONUtil.GetSafeInt (dict, "price", 0);
		}

		if(json.Contains("levels"))
		{
			list = MiniJSONUtil.GetSafeList(json, "levels");
			if(list != null && list.Count > 0)
			{
				List<ParamBase> paramList = new List<ParamBase>();
				for(int i=0; i<list.Count; i++)
				{
					paramList.Add(this.CreateParam((IDictionary)list[i]));
				}

				// Sorting by level after decoding lets GetLvMax and GetParamBase assume ascending
				// order even when the JSON lists levels out of order.
				paramList.Sort(ParamBase.Comparison);

				this.m_Params = paramList.ToArray();
			}
		}

		dict = MiniJSONUtil.GetSafeDictionary(json, "ability");
		if(dict != null && dict.Count > 0)
		{
			list = MiniJSONUtil.GetSafeList(dict, "list");
			if(list != null && list.Count > 0)
			{
				List<appAbility.Type> typeList = new List<appAbility.Type>();
				for(int i=0; i<list.Count; i++)
				{
					appAbility.Type type = (appAbility.Type)MiniJSONUtil.GetSafeInt(list, i);

					// Zero entries are dropped, so the stored ability array can be shorter than
					// the JSON list.
					if(type == 0)
					{
						continue;
					}

					typeList.Add(type);
				}

				this.m_Abilitys = typeList.ToArray();
			}
		}

		list = MiniJSONUtil.GetSafeList(json, "atk");
		if(list != null && list.Count > 0)
		{
			List<appAttackParam.Attack> attackList = new List<appAttackParam.Attack>();
			for(int i=0; i<list.Count; i++)
			{
				attackList.Add(this.CreateAttack((IDictionary)list[i]));
			}

			this.m_Attacks = attackList.ToArray();
		}

		dict = MiniJSONUtil.GetSafeDictionary(json, "special");
		if(dict != null && dict.Count > 0)
		{
			this.m_SpecialParam = this.CreateSpecial(dict);
		}

		return(true);
	}
}
