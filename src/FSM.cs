using System;
using System.Collections.Generic;
using UnityEngine;
using RENROREX;

/// <summary>
/// A small state machine. Each Update runs the first transition of the current state whose
/// condition holds (the state's onExit, then the new state's onEnter); when none holds it runs the
/// current state's onUpdate.
/// </summary>
public class FSM
{
	public class State
	{
		public string Name { get; private set; }
		public FSM fsm;
		public Action<State> onEnter;
		public Action<State> onUpdate;
		public Action<State> onExit;

		internal List<Transition> transitions = new List<Transition>();

		internal State(FSM owner, string name)
		{
			fsm = owner;
			Name = name;
		}

		public void AddTransition(Transition transition)
		{
			transitions.Add(transition);
		}
	}

	public class Transition
	{
		public State to;
		public Func<State, State, bool> condition;	// Called with (from, to)
	}

	Dictionary<string, State> m_states = new Dictionary<string, State>();
	State m_current;
	GameObject m_owner;
	bool m_log;
	GuiTimer m_timer = new GuiTimer();

	/// <summary>
	/// Unscaled seconds since the previous Update, so states keep running while the game is paused.
	/// </summary>
	public float DeltaTime { get; private set; }

	public string CurrentStateName
	{
		get { return m_current != null ? m_current.Name : null; }
	}

	public State NewState(string name)
	{
		State state = new State(this, name);
		m_states[name] = state;
		return state;
	}

	public void Start(State state, GameObject owner)
	{
		Start(state, owner, true);
	}

	public void Start(string stateName, GameObject owner)
	{
		Start(m_states[stateName], owner, true);
	}

	/// <summary>
	/// Enters the given state without leaving the current one. The owner names the machine in the
	/// state change log, which is written only when log is true.
	/// </summary>
	public void Start(State state, GameObject owner, bool log)
	{
		m_owner = owner;
		m_log = log;
		m_timer.Reset();
		DeltaTime = 0f;
		Enter(state);
	}

	public void Update()
	{
		DeltaTime = m_timer.Delta;
		if (m_current == null)
		{
			return;
		}
		foreach (Transition transition in m_current.transitions)
		{
			if (transition.condition(m_current, transition.to))
			{
				if (m_current.onExit != null)
				{
					m_current.onExit(m_current);
				}
				Enter(transition.to);
				return;
			}
		}
		if (m_current.onUpdate != null)
		{
			m_current.onUpdate(m_current);
		}
	}

	void Enter(State state)
	{
		if (m_log)
		{
			Utils.DebugLog(string.Format("FSM {0}: {1} -> {2}", m_owner != null ? m_owner.name : "", CurrentStateName, state.Name));
		}
		m_current = state;
		if (state.onEnter != null)
		{
			state.onEnter(state);
		}
	}
}
