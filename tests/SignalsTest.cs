/*
 * Checks that a BubbleSignal dispatch reaches the listeners under every registered root and then
 * the singleton receivers, and that a destroyed root is dropped. Listener and Receiver write into
 * the static s_heard, so each test clears it first.
 */
using System.Collections.Generic;
using RENROREX.Signals;
using UnityEngine;
using Xunit;

public class SignalsTest
{
	static readonly List<string> s_heard = new List<string>();

	class Ping
	{
	}

	class Listener : MonoBehaviour, IChainListener
	{
		public void Listen<T>(T message)
		{
			if (message is Ping)
			{
				s_heard.Add(name);
			}
		}
	}

	class Receiver : IChainListener
	{
		public void Listen<T>(T message)
		{
			if (message is Ping)
			{
				s_heard.Add("singleton");
			}
		}
	}

	static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<Listener>();
		return go;
	}

	[Fact]
	public void ADispatchReachesEveryRootAndTheSingletonsLast()
	{
		Fresh.World();
		s_heard.Clear();
		GameObject first = Node("first", null);
		Node("firstChild", first.transform);
		GameObject second = Node("second", null);
		// Inactive, so an ordinary dispatch skips it: four names are heard, and this one is not
		// among them.
		Node("hidden", second.transform).SetActive(false);
		RENROREX.Signals.SignalRoot.Instance.AddSingleton(new Receiver());
		// Made only for its constructor, which the test expects to register second as a root even
		// though the dispatch starts from first's child.
		new BubbleSignal(second.transform);
		BubbleSignal signal = new BubbleSignal(first.transform.GetChild(0));

		signal.Dispatch(new Ping());
		// The roots come in no promised order; each one's own listeners come down from it.
		Assert.Equal(4, s_heard.Count);
		Assert.Contains("second", s_heard);
		Assert.True(s_heard.IndexOf("first") < s_heard.IndexOf("firstChild"));
		Assert.Equal("singleton", s_heard[3]);

		s_heard.Clear();
		// Passing true includes inactive objects, so hidden is heard too.
		signal.Dispatch(new Ping(), true);
		Assert.Contains("hidden", s_heard);
		Assert.Equal("singleton", s_heard[s_heard.Count - 1]);
	}

	[Fact]
	public void ADestroyedRootIsDropped()
	{
		Fresh.World();
		s_heard.Clear();
		GameObject gone = Node("gone", null);
		BubbleSignal signal = new BubbleSignal(gone.transform);
		Object.Destroy(gone);
		Player.Frame();

		signal.Dispatch(new Ping());

		Assert.DoesNotContain("gone", s_heard);
		Assert.DoesNotContain(RENROREX.Signals.SignalRoot.Instance.Roots, root => ReferenceEquals(root, gone.transform));
	}
}
