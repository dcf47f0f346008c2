/*
 * Receives NGUI input events on its GameObject and, for the one event selected in trigger, plays
 * the configured sound effect and sends eventType to the sysEventController group named by
 * eventGroup. The values list, seeded in Awake with the GameObject under the key "sender" and
 * extended through SetArg, is copied into each event's parameters.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button View Message")]
public class UIButtonViewMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public string eventGroup;
	public string eventType;
	public Trigger trigger;
	public string	seKey = string.Empty;
	public float	volume	= 1.0f;

	public sysValueList values = new sysValueList();

	bool mStarted = false;
	bool mHighlighted = false;

	void Awake()
	{
		values.Initialize();

		values.AddField("sender", gameObject);
	}

	void Start () { mStarted = true; }

	void OnEnable ()
	{
		// mStarted keeps this from running before Start; re-reading the highlight on re-enable
		// lets an OnMouseOut trigger fire if the pointer left while the component was disabled.
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) Send();
			mHighlighted = isOver;
		}
	}

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
		}
	}

	void OnClick () { if (enabled && trigger == Trigger.OnClick) Send();	}
	void OnDoubleClick () { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		sysEventController.Group group = sysEventController.GetGroup(eventGroup);
		// An unknown group name means neither the sound nor the event happens.
		if (group != null)
		{
			PlaySound();

			if (values.list.Count > 0)
			{
				group.Send(
					eventType,
					(p) =>
					{
						// The callback adds each stored value to the outgoing parameter list p in
						// the order they were added.
						for (int i = 0; i < values.list.Count; i++)
						{
							p.AddField(values.list[i]);
						}
					});
			}
			else
			{
				group.Send(eventType);
			}
		}

	}

	public void SetSESetting(string key, float vol)
	{
		seKey	= key;
		volume	= vol;
	}

	/// <summary>
	/// Keeps whatever volume is already set.
	/// </summary>
	public void SetSESetting(string key)
	{
		SetSESetting(key, volume);
	}

	void PlaySound()
	{
		if (!string.IsNullOrEmpty(seKey))
		{
			sysMonoSingleton<sysSoundManager>.instance.PlaySE(seKey, volume);
		}
	}

	public void SetArg(GameObject arg)
	{
		// These unkeyed overloads pass null as the key.
		values.AddField(null, arg);
	}

	public void SetArg(string key, GameObject arg)
	{
		values.AddField(key, arg);
	}

	public void SetArg(string arg)
	{
		values.AddField(null, arg);
	}

	public void SetArg(string key, string arg)
	{
		values.AddField(key, arg);
	}

	public void SetArg(int arg)
	{
		values.AddField(null, arg);
	}

	public void SetArg(string key, int arg)
	{
		values.AddField(key, arg);
	}

	public void SetArg(float arg)
	{
		values.AddField(null, arg);
	}

	public void SetArg(string key, float arg)
	{
		values.AddField(key, arg);
	}

	public void SetArg(bool arg)
	{
		values.AddField(null, arg);
	}

	public void SetArg(string key, bool arg)
	{
		values.AddField(key, arg);
	}
}
