using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of states: during each state's duration the position moves on to the next state's; the last
/// state holds.
/// </summary>
public class Tween
{
	public class ObjectDef
	{
		public Vector3 position;
	}

	public class TweenState
	{
		public float duration;
		public ObjectDef def;
	}

	public List<TweenState> states = new List<TweenState>();

	public ObjectDef GetState(float t)
	{
		for (int i = 0; i < states.Count - 1; i++)
		{
			if (t < states[i].duration)
			{
				Vector3 from = states[i].def.position;
				return new ObjectDef { position = from + (states[i + 1].def.position - from) * (t / states[i].duration) };
			}
			t -= states[i].duration;
		}
		return states[states.Count - 1].def;
	}

	public float Length()
	{
		float length = 0;
		foreach (TweenState state in states)
		{
			length += state.duration;
		}
		return length;
	}
}
