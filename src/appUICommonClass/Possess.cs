/*
 * Shows a current and a max count on two labels, and marks counts over the max with two tweens on
 * the current label, told apart by tween group. While the count is over the max, the start tween
 * restarts on every call. When a call drops back to the max or below after an over-max call, the
 * start tween is reset and disabled and the end tween plays.
 */
using UnityEngine;

namespace appUICommonClass
{
	public class Possess
	{
		private int preCount;
		private const int OVER_TWEEN_START_GROUP = 41;
		private const int OVER_TWEEN_END_GROUP = 40;
		private UILabel labelCurrent;
		private UILabel labelMax;
		private UITweener m_OverTweenStart;
		private UITweener m_OverTweenEnd;
		public Possess(GameObject obj)
		{
			if (obj != null)
			{
				this.labelCurrent = NGUIUtil.FindChildComponentAll<UILabel>(obj, "PossessionTotalNumberCurrent", true);
				this.labelMax = NGUIUtil.FindChildComponentAll<UILabel>(obj, "PossessionTotalNumberMax", true);
				if (this.labelCurrent != null)
				{
					UITweener[] components = this.labelCurrent.GetComponents<UITweener>();
					for (int i = 0; i < components.Length; i++)
					{
						// If several tweens share a group, the last one found is kept.
						if (components[i].tweenGroup == OVER_TWEEN_START_GROUP)
						{
							this.m_OverTweenStart = components[i];
						}
						else
						{
							if (components[i].tweenGroup == OVER_TWEEN_END_GROUP)
							{
								this.m_OverTweenEnd = components[i];
							}
						}
					}
				}
			}
		}
		public void SetValue(int now, int max)
		{
			if (this.labelCurrent != null)
			{
				this.labelCurrent.text = now.ToString();
			}
			if (this.labelMax != null)
			{
				this.labelMax.text = max.ToString();
			}
			// Example: SetValue(105, 100) plays the start tween. A later SetValue(95, 100) sees
			// the stored 105 and plays the end tween, and a following SetValue(90, 100) changes
			// nothing. If either tween is missing, only the texts change, but the count is still
			// stored.
			if (this.m_OverTweenStart != null && this.m_OverTweenEnd != null)
			{
				if (now > max)
				{
					this.m_OverTweenEnd.ResetToBeginning();
					this.m_OverTweenStart.ResetToBeginning();
					this.m_OverTweenStart.PlayForward();
				}
				else
				{
					if (this.preCount > max)
					{
						this.m_OverTweenStart.ResetToBeginning();
						this.m_OverTweenStart.Sample(0f, false);
						this.m_OverTweenStart.enabled = false;
						this.m_OverTweenEnd.ResetToBeginning();
						this.m_OverTweenEnd.PlayForward();
					}
				}
			}
			this.preCount = now;
		}
	}
}
