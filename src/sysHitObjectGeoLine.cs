/*
 * Keeps collision geometry as three lists of line segments (floors, walls and roofs) and tests
 * moving points or circles against them in 2D. Lines come from Import or AddWall, and each Update
 * overload recomputes every line's placed endpoints through GeoLine.Calc from position, rotation
 * and scale. UpdateRange then refreshes the x span in m_Min/m_Max. The GeoHitCheck methods use
 * that span to reject queries before walking a list, and a hit is written into the shared result
 * state. Export and Import round-trip the lines' local endpoints as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 当たり判定：線情報.
/// </summary>
[Serializable]
public class sysHitObjectGeoLine : sysHitObject
{
	/// <summary>測地線情報：土平行.</summary>
	[SerializeField]
	protected List<GeoLine>		m_Floors	= new List<GeoLine>();
	/// <summary>測地線情報：壁情報（垂直）.</summary>
	[SerializeField]
	protected List<GeoLine>		m_Walls		= new List<GeoLine>();
	/// <summary>測地線情報：屋根平行.</summary>
	[SerializeField]
	protected List<GeoLine>		m_Roofs		= new List<GeoLine>();

	/// <summary>判定の大きさを自動で設定するか.</summary>
	bool		m_AutoRange		= true;

	/// <summary>
	/// Offsets from m_Pos, used only when m_AutoRange is false. The default spans the whole float
	/// range on every axis.
	/// </summary>
	Vector3		m_LocalMin		= new Vector3(float.MinValue, float.MinValue, float.MinValue);		// 判定の局所最小点
	Vector3		m_LocalMax		= new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);		// 判定の局所最大点
	/// <summary>
	/// m_Min/m_Max start at the full float range, so before the first range update the x pre-checks
	/// in the GeoHitCheck methods reject nothing.
	/// </summary>
	Vector3		m_Min			= new Vector3(float.MinValue, float.MinValue, float.MinValue);		// 判定の最小点
	Vector3		m_Max			= new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);		// 判定の最大点

	// クラス名
	public static string		CLASSNAME = "GEOLINE";
	/// <summary>
	/// Computed once from the class name string. String hash values are not guaranteed stable
	/// across runs, so it serves only for comparisons within one run.
	/// </summary>
	public static int			CLASSNAME_HASH = CLASSNAME.GetHashCode();
	/// <summary>初期化.</summary>
	/// <param name="controller">判定コントローラ.</param>
	/// <param name="name">名前.</param>
	/// <param name="element">要素.</param>
	public override void Initialize(sysHitController controller, string name, sysElement element)
	{
		base.Initialize(controller, name, element);

		// Set after base.Initialize so these values replace whatever the base class stored.
		m_ClassName		= CLASSNAME;
		m_ClassNameHash	= CLASSNAME_HASH;
	}

	/// <summary>リセットする.</summary>
	public override void Reset()
	{
		base.Reset();
	}

	/// <summary>解放.</summary>
	public override void Release()
	{
		base.Release();
	}

	/// <summary>更新.</summary>
	/// <param name="pos">データから取ったローカルでの座標.</param>
	public override void Update(Vector3 pos)
	{
		// A static object returns before base.Update, so its lines keep the endpoints from their
		// last calculation.
		if(isStatic) {
			return;
		}

		base.Update(pos);

		// m_UpdateReq belongs to the base class. Lines and range are recomputed only when it is
		// set.
		if(m_UpdateReq) {
			if(m_Floors != null) {
				foreach(var line in m_Floors) {
					// This overload passes the raw pos argument and m_Scl unchanged, unlike the
					// scaled overloads, which pass m_Pos.
					line.Calc(pos, m_Scl);
				}
			}
			if(m_Walls != null) {
				foreach(var line in m_Walls) {
					line.Calc(pos, m_Scl);
				}
			}
			if(m_Roofs != null) {
				foreach(var line in m_Roofs) {
					line.Calc(pos, m_Scl);
				}
			}
			
			UpdateRange();
		}
	}

	/// <summary>更新.</summary>
	/// <param name="pos">データから取ったローカルでの座標.</param>
	/// <param name="scl">スケール.</param>
	public override void Update(Vector3 pos, Vector3 scl)
	{
		if(isStatic) {
			return;
		}

		base.Update(pos, scl);

		if(pos.z == 100.0f) {
			UnityEngine.Debug.Log("ertrorr");
		}

		if(m_UpdateReq)
		{
			// Combines the stored scale with the supplied one and forces x positive, so a mirrored
			// scale does not flip the lines. For example, m_Scl (1,1,1) and scl (-2,1,1) give buf
			// (2,1,1).
			Vector3 buf = Vector3.Scale(m_Scl, scl);
			buf.x = Mathf.Abs(buf.x);

			m_Min	= new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_Max	= new Vector3(float.MinValue, float.MinValue, float.MinValue);
			if(m_Floors != null) {
				foreach(var line in m_Floors) {
					// Uses m_Pos, the base-class position, rather than the pos argument.
					line.Calc(m_Pos, buf);
				}
			}
			if(m_Walls != null) {
				foreach(var line in m_Walls) {
					line.Calc(m_Pos, buf);
				}
			}
			if(m_Roofs != null) {
				foreach(var line in m_Roofs) {
					line.Calc(m_Pos, buf);
				}
			}

			UpdateRange();
		}
	}

	/// <summary>更新.</summary>
	/// <param name="pos">データから取ったローカルでの座標.</param>
	/// <param name="quat">データから取ったローカルでの回転情報.</param>
	public override void Update(Vector3 pos, Quaternion quat)
	{
		if(isStatic) {
			return;
		}

		base.Update(pos, quat);

		if(m_UpdateReq)
		{
			m_Min	= new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_Max	= new Vector3(float.MinValue, float.MinValue, float.MinValue);

			if(m_Floors != null) {
				foreach(var line in m_Floors) {
					// With a rotation, each line is placed from the raw pos, the quaternion and
					// m_Scl.
					line.Calc(pos, quat, m_Scl);
				}
			}
			if(m_Walls != null) {
				foreach(var line in m_Walls) {
					line.Calc(pos, quat, m_Scl);
				}
			}
			if(m_Roofs != null) {
				foreach(var line in m_Roofs) {
					line.Calc(pos, quat, m_Scl);
				}
			}
			
			UpdateRange();
		}
	}

	/// <summary>更新.</summary>
	/// <param name="pos">データから取ったローカルでの座標.</param>
	/// <param name="quat">データから取ったローカルでの回転情報.</param>
	/// <param name="scl">スケール.</param>
	public override void Update(Vector3 pos, Quaternion quat, Vector3 scl)
	{
		if(isStatic) {
			return;
		}

		base.Update(pos, quat, scl);

		if(m_UpdateReq)
		{
			// Same x sign removal as the scale-only overload, so mirroring never reverses line
			// direction.
			Vector3 buf = Vector3.Scale(m_Scl, scl);
			buf.x = Mathf.Abs(buf.x);

			m_Min	= new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_Max	= new Vector3(float.MinValue, float.MinValue, float.MinValue);
			if(m_Floors != null) {
				foreach(var line in m_Floors) {
					line.Calc(m_Pos, quat, buf);
				}
			}
			if(m_Walls != null) {
				foreach(var line in m_Walls) {
					line.Calc(m_Pos, quat, buf);
				}
			}
			if(m_Roofs != null) {
				foreach(var line in m_Roofs) {
					line.Calc(m_Pos, quat, buf);
				}
			}

			UpdateRange();
		}
	}

	/// <summary>固定する位置を更新する.</summary>
	/// <param name="m">更新する座標.</param>
	public override void UpdateFixPos(Matrix4x4 m)
	{
		if(isStatic) {
			return;
		}

		base.UpdateFixPos(m);
	}

	/// <summary>地形情報の変更に伴う判定情報の再計算.</summary>
	public void UpdateRange()
	{
		// In auto mode only the x bounds are rebuilt, from the placed start/end of every line in
		// all three lists. The y and z bounds keep their reset extremes. If every list is empty,
		// m_Min.x stays float.MaxValue and m_Max.x stays float.MinValue, so every x pre-check
		// rejects.
		if(m_AutoRange)
		{
			m_Min	= new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_Max	= new Vector3(float.MinValue, float.MinValue, float.MinValue);

			if(m_Floors != null) {
				foreach(var hit in m_Floors) {
					// Example: a floor from x=2 to x=-1 and a wall at x=5 give m_Min.x=-1 and
					// m_Max.x=5.
					if(m_Min.x > hit.start.x)	{m_Min.x = hit.start.x;}
					if(m_Min.x > hit.end.x)	{m_Min.x = hit.end.x;}
					if(m_Max.x < hit.start.x)	{m_Max.x = hit.start.x;}
					if(m_Max.x < hit.end.x)	{m_Max.x = hit.end.x;}
				}
			}
			if(m_Walls != null) {
				foreach(var hit in m_Walls) {
					if(m_Min.x > hit.start.x)	{m_Min.x = hit.start.x;}
					if(m_Min.x > hit.end.x)	{m_Min.x = hit.end.x;}
					if(m_Max.x < hit.start.x)	{m_Max.x = hit.start.x;}
					if(m_Max.x < hit.end.x)	{m_Max.x = hit.end.x;}
				}
			}
			if(m_Roofs != null) {
				foreach(var hit in m_Roofs) {
					if(m_Min.x > hit.start.x)	{m_Min.x = hit.start.x;}
					if(m_Min.x > hit.end.x)	{m_Min.x = hit.end.x;}
					if(m_Max.x < hit.start.x)	{m_Max.x = hit.start.x;}
					if(m_Max.x < hit.end.x)	{m_Max.x = hit.end.x;}
				}
			}
		} else {
			// In manual mode the bounds follow m_Pos with the stored local offsets. Axes left at
			// the float extremes stay there, because adding an ordinary position does not change
			// values that large.
			m_Min = m_Pos + m_LocalMin;
			m_Max = m_Pos + m_LocalMax;
		}
	}

	/// <summary>コピーのための最小単位のインスタンスを生成.</summary>
	/// <returns>コピーのための最小単位のインスタンス.</returns>
	public override sysHitObject Instantiate()
	{
		return new sysHitObjectGeoLine();
	}
	/// <summary>コピー.</summary>
	/// <param name="_src">コピー元のデータ.</param>
	protected override void Copy(sysHitObject _src)
	{
		base.Copy(_src);

		var src = _src as sysHitObjectGeoLine;
		if(src != null)
		{
		}
	}

	/// <summary>スケールを設定.</summary>
	/// <param name="x">スケール値 X.</param>
	/// <param name="y">スケール値 Y.</param>
	/// <param name="z">スケール値 Z.</param>
	public override void SetScl(float x, float y, float z)
	{
		base.SetScl(x, y, z);
	}

	/// <summary>判定範囲を設定する.</summary>
	/// <param name="min">判定　左下.</param>
	/// <param name="max">判定　右上.</param>
	public void SetRange(Vector3 min, Vector3 max)
	{
		// Turns off auto sizing, so later updates keep these offsets relative to m_Pos instead of
		// fitting the lines.
		m_AutoRange = false;
		m_LocalMin = min;
		m_LocalMax = max;
		m_Min = m_Pos + m_LocalMin;
		m_Max = m_Pos + m_LocalMax;
	}

	/// <summary>判定範囲を設定する.</summary>
	/// <param name="minX">判定 左.</param>
	/// <param name="maxX">判定 右.</param>
	public void SetRangeX(float minX, float maxX)
	{
		m_AutoRange = false;
		// Constrains only x. The y and z bounds are left unbounded.
		m_LocalMin = new Vector3(minX, float.MinValue, float.MinValue);
		m_LocalMax = new Vector3(maxX, float.MaxValue, float.MaxValue);
		m_Min = m_Pos + m_LocalMin;
		m_Max = m_Pos + m_LocalMax;
	}

	/// <summary>判定範囲をリセットする..</summary>
	public void ResetRange()
	{
		// Goes back to fitting the bounds to the lines and recomputes them at once.
		m_AutoRange = true;
		UpdateRange();
	}

	/// <summary>自動で判定エリアを広げるたり狭めたりするをやめるので最小値を計算する.</summary>
	public Vector3 CalcLocalMin()
	{
		// Only x is derived, from the lines' local (unplaced) endpoints. The y and z components
		// stay at float.MaxValue, as does x when no lines exist. The result has the shape SetRange
		// accepts.
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

		if(m_Floors != null) {
			foreach(var hit in m_Floors) {
				if(min.x > hit.local_start.x)	{min.x = hit.local_start.x;}
				if(min.x > hit.local_end.x)	{min.x = hit.local_end.x;}
			}
		}
		if(m_Walls != null) {
			foreach(var hit in m_Walls) {
				if(min.x > hit.local_start.x)	{min.x = hit.local_start.x;}
				if(min.x > hit.local_end.x)	{min.x = hit.local_end.x;}
			}
		}
		if(m_Roofs != null) {
			foreach(var hit in m_Roofs) {
				if(min.x > hit.local_start.x)	{min.x = hit.local_start.x;}
				if(min.x > hit.local_end.x)	{min.x = hit.local_end.x;}
			}
		}

		return min;
	}

	/// <summary>自動で判定エリアを広げるたり狭めたりするをやめるので最大値を計算する.</summary>
	public Vector3 CalcLocalMax()
	{
		// Mirror of CalcLocalMin: x is the largest local endpoint x, and y and z stay at
		// float.MinValue.
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		if(m_Floors != null) {
			foreach(var hit in m_Floors) {
				if(max.x < hit.local_start.x)	{max.x = hit.local_start.x;}
				if(max.x < hit.local_end.x)	{max.x = hit.local_end.x;}
			}
		}
		if(m_Walls != null) {
			foreach(var hit in m_Walls) {
				if(max.x < hit.local_start.x)	{max.x = hit.local_start.x;}
				if(max.x < hit.local_end.x)	{max.x = hit.local_end.x;}
			}
		}
		if(m_Roofs != null) {
			foreach(var hit in m_Roofs) {
				if(max.x < hit.local_start.x)	{max.x = hit.local_start.x;}
				if(max.x < hit.local_end.x)	{max.x = hit.local_end.x;}
			}
		}

		return max;
	}

	/// <summary>壁の追加.</summary>
	public GeoLine AddWall(Vector2 start, Vector2 end)
	{
		// The new wall is appended without placing it or updating the range. It is returned so the
		// caller can adjust it.
		GeoLine line = new GeoLine(start, end);
		m_Walls.Add(line);

		return line;
	}

	/// <summary>判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <returns>判定結果.</returns>
	public override bool HitCheck(Vector2 pos)
	{
		return false;
	}
	/// <summary>判定.</summary>
	/// <param name="sphere">判定する球.</param>
	/// <returns>判定結果.</returns>
	public override bool HitCheck(sysHitObjectSphere2D sphere)
	{
		// Delegates with the sphere's centre and radius.
		return HitCheck(sphere.GetPos(), sphere.GetRadius());
	}
	/// <summary>判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <param name="radius">判定半径.</param>
	/// <returns>判定結果.</returns>
	public override bool HitCheck(Vector3 pos, float radius)
	{
		return false;
	}
	/// <summary>判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <param name="posNext">次に判定する予定の位置.</param>
	/// <param name="radius">判定半径.</param>
	/// <returns>判定結果.</returns>
	public override bool HitCheck(Vector3 pos, Vector3 posNext, float radius)
	{
		return false;
	}

	/// <summary>発展型ボールの判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <param name="posNext">次に判定する予定の位置.</param>
	/// <returns>判定結果.</returns>
	public override bool GeoHitCheckFloor(Vector3 pos, Vector3 posNext)
	{
		// Rejects only when both the current and the next position lie outside the x span.
		// Example: span 0..10, pos.x=-3 and posNext.x=4 still reach the segment test.
		if(pos.x < m_Min.x || m_Max.x < pos.x) {
			if(posNext.x < m_Min.x || m_Max.x < posNext.x) {
				return false;
			}
		}

		return GeoHitCheck(m_Floors, pos, posNext);
	}

	/// <summary>発展型ボールの判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <param name="posNext">次に判定する予定の位置.</param>
	/// <returns>判定結果.</returns>
	public override bool GeoHitCheckWall(Vector3 pos, Vector3 posNext)
	{
		if(pos.x < m_Min.x || m_Max.x < pos.x) {
			if(posNext.x < m_Min.x || m_Max.x < posNext.x) {
				return false;
			}
		}

		return GeoHitCheck(m_Walls, pos, posNext);
	}

	/// <summary>発展型ボールの判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <param name="radius">判定半径.</param>
	/// <returns>判定結果.</returns>
	public override bool GeoHitCheckWall(Vector3 pos, float radius)
	{
		// The x span is widened by the radius. Example: with m_Min.x=0, pos.x=-1 and radius 2, the
		// left edge reaches 1, so the walls are tested.
		if(pos.x + radius < m_Min.x || m_Max.x < pos.x - radius)
			return false;

		return GeoHitCheck(m_Walls, pos, radius);
	}

	/// <summary>発展型ボールの判定.</summary>
	/// <param name="pos">判定位置.</param>
	/// <param name="posNext">次に判定する予定の位置.</param>
	/// <returns>判定結果.</returns>
	public override bool GeoHitCheckRoof(Vector3 pos, Vector3 posNext)
	{
		// Roofs are pre-checked on the current position alone, and posNext is ignored here.
		if(pos.x < m_Min.x || m_Max.x < pos.x) {
			return false;
		}

		return GeoHitCheck(m_Roofs, pos, posNext);
	}

	/// <summary>発展型ボールの判定.</summary>
	/// <param name="list">線分の判定リスト.</param>
	/// <param name="pos">判定位置.</param>
	/// <param name="posNext">次に判定する予定の位置.</param>
	/// <returns>判定結果.</returns>
	bool GeoHitCheck(List<GeoLine> list, Vector2 pos, Vector2 posNext)
	{
		// そのサンプルでは頂点情報を配列１つにまとめていたので AB、CD というようなくくりではなかった
		// とりあえず、配列を GeoLine クラスなどで対線分を管理するクラスを作って、なめしたものをリストにした形
		// 全部なめるのも無駄っちゃ無駄なので、先に対線分はふるいにかけてある

		for(int i = 0; i < list.Count; ++i) {
			// The Vector3 arguments arrive as Vector2, so z plays no part. The cross product below
			// is of the motion vector d=posNext-pos and the line vector e=end-start. It is zero
			// when they are parallel or either has zero length, which would make the divisions
			// below undefined.
			var line = list[i];

			// 指定されたXY方向のベクトルの外積を計算します
			float _cross = (posNext.x - pos.x) * (line.end.y - line.start.y) - (posNext.y - pos.y) * (line.end.x - line.start.x);

			// 計算した外積が0だったら、線分が平行なので交差しない
			if(_cross == 0)
				continue;

			// The line must also pass its own IsCross test with the motion before the exact
			// parameters are computed.
			if(!line.IsCross(ref pos, ref posNext))
				continue;

			// 指定されたXY方向のベクトルと２点のX座標の差から３角形を作り
			Vector2 _vecAB = new Vector2 (line.start.x - pos.x, line.start.y - pos.y);

			// それを基に外積を計算して、線分との交点を求める割合を計算する
			float _time1 = ((line.end.y - line.start.y) * _vecAB.x - (line.end.x - line.start.x) * _vecAB.y) / _cross;
			// _time1 is the fraction along the motion and _time2 the fraction along the line where
			// the two meet. Example: pos (0,1), posNext (0,-1) and line (-1,0)→(1,0) give cross 4,
			// both times 0.5, and an intersection at (0,0).
			float _time2 = ((posNext.y - pos.y) * _vecAB.x - (posNext.x - pos.x) * _vecAB.y) / _cross;
				
			// 求めた割合を元に、線分との交点座標を求める
			result.intersection.x = pos.x + _time1 * (posNext.x - pos.x);
			result.intersection.y = pos.y + _time1 * (posNext.y - pos.y);
			// The intersection is written to result before the range test, so a candidate that
			// then fails still leaves its point there.
			result.intersection.z = 0f;

			// 指定した線分と指定された線分の判定
			if (-0.01f <= _time1 && _time1 <= 1f && -0.01f <= _time2 && _time2 <= 1f) {
				// Both fractions must lie in [-0.01, 1]. The small negative tolerance accepts
				// contacts just before the start of either segment.
				result.isHit = true;
				result.line = line;

				// The first qualifying line in list order wins, and later lines are not examined.
				return true;
			}
		}
		return false;
	}

	/// <summary>発展型ボールの判定.</summary>
	/// <param name="list">線分の判定リスト.</param>
	/// <param name="pos">判定位置.</param>
	/// <param name="radius">判定半径.</param>
	/// <returns>判定結果.</returns>
	bool GeoHitCheck(List<GeoLine> list, Vector2 pos, float radius)
	{
		for(int i = 0; i < list.Count; ++i) {
			var line = list[i];

			// 世々ベクトルの大きさの概算
			Vector2 vec = new Vector2(line.start.x - pos.x, line.start.y - pos.y);
			// Removes the component of vec along line.vct, leaving the offset from pos to the
			// line's infinite extension.
			Vector2 tmp = Vector2.Dot(vec, line.vct) * line.vct;
			Vector2 hit = vec - tmp;
			// This is the squared distance minus the squared radius, and it must be below -0.01 to
			// count. Example: an offset of length 0.5 with radius 1 gives 0.25-1=-0.75, which
			// passes.
			float dist = hit.sqrMagnitude - radius * radius;

			// 線分－球体の当たり判定。線分の垂直判定
			if(dist < -0.01f) {
				Vector3 intersection = Vector3.zero;
				float time;
				// sysMath.CalcLineVertical must also succeed for the hit to count.
				if(sysMath.CalcLineVertical(out intersection, out time, ref pos, ref line.start, ref line.end)) {
					// とりあえず判定ぽいので
					result.isHit = true;
					result.line = line;
					// The reported point is pushed off the line along its normal by the radius.
					result.intersection = intersection + line.norm * radius;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>出力用サブルーチン.</summary>
	public override sysJson Export()
	{
		// Lists that are empty or null are left out of the output entirely.
		sysJson json = base.Export();

		if(m_Floors != null && m_Floors.Count > 0) {
			sysJson jsonFloors = new sysJson(sysJson.Type.ARRAY);
			foreach(var floor in m_Floors) {
				sysJson jsonFloor = new sysJson(sysJson.Type.OBJECT);
				jsonFloor.AddField("attr",	floor.attr);
				// Local endpoints are written, not the placed ones, so Import followed by an
				// update reproduces the placement.
				jsonFloor.AddField("st",	floor.local_start);
				jsonFloor.AddField("ed",	floor.local_end);

				jsonFloors.Add(jsonFloor);
			}
			json.AddField("floor", jsonFloors);
		}

		if(m_Walls != null && m_Walls.Count > 0) {
			sysJson jsonWalls = new sysJson(sysJson.Type.ARRAY);
			foreach(var wall in m_Walls) {
				sysJson jsonWall = new sysJson(sysJson.Type.OBJECT);
				jsonWall.AddField("attr",	wall.attr);
				jsonWall.AddField("st",		wall.local_start);
				jsonWall.AddField("ed",		wall.local_end);

				jsonWalls.Add(jsonWall);
			}
			json.AddField("wall", jsonWalls);
		}

		if(m_Roofs != null && m_Roofs.Count > 0) {
			sysJson jsonRoofs = new sysJson(sysJson.Type.ARRAY);
			foreach(var roof in m_Roofs) {
				sysJson jsonRoof = new sysJson(sysJson.Type.OBJECT);
				jsonRoof.AddField("attr",	roof.attr);
				jsonRoof.AddField("st",		roof.local_start);
				jsonRoof.AddField("ed",		roof.local_end);

				jsonRoofs.Add(jsonRoof);
			}
			json.AddField("roof", jsonRoofs);
		}

		return json;
	}
	
	/// <summary>入力用サブルーチン.</summary>
	public override bool Import(IDictionary json)
	{
		// If the base import fails, the method returns before the lists are cleared, so the
		// existing lines survive.
		if(!base.Import(json)) {
			return false;
		}

		// The lists are cleared first, so any section missing from the JSON ends up empty rather
		// than keeping old lines.
		m_Floors.Clear();
		m_Walls.Clear();
		m_Roofs.Clear();

		// Each element is cast to IDictionary and handed to the GeoLine constructor.
		IList listFloors = MiniJSONUtil.GetSafeList(json, "floor");
		if(listFloors != null && listFloors.Count > 0) {
			for(int i = 0; i < listFloors.Count; ++i) {
				m_Floors.Add(new GeoLine((IDictionary)listFloors[i]));
			}
		}

		IList listWalls = MiniJSONUtil.GetSafeList(json, "wall");
		if(listWalls != null && listWalls.Count > 0) {
			for(int i = 0; i < listWalls.Count; ++i) {
				m_Walls.Add(new GeoLine((IDictionary)listWalls[i]));
			}
		}

		IList listRoofs = MiniJSONUtil.GetSafeList(json, "roof");
		if(listRoofs != null && listRoofs.Count > 0) {
			for(int i = 0; i < listRoofs.Count; ++i) {
				m_Roofs.Add(new GeoLine((IDictionary)listRoofs[i]));
			}
		}

		return true;
	}
}
