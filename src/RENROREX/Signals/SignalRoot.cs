/*
 * Sends a value to each MonoBehaviour implementing IChainListener under a set of registered root
 * transforms, then to listeners registered on their own. SignalRoot is a registry, created on
 * first use, that counts how many chains hold each root; a SignalChain adds its root when built
 * and removes it on Dispose. BubbleSignal climbs from a node to its topmost ancestor, opens a
 * chain there and dispatches through it.
 */
using System.Linq;
using System.Collections.Generic;

namespace RENROREX.Signals
{
	public class BubbleSignal
	{
	    SignalChain _chain;

	    public BubbleSignal(UnityEngine.Transform node)
	    {
	        UnityEngine.Transform parent = node;

	        // Climbs to the top of the hierarchy so every object sharing node's root is reached.
	        while (parent.parent != null)
	        {
	            parent = parent.parent;
	        }

	        _chain = new SignalChain(parent);
	    }

	    public void Dispatch<T>(T e, bool notifyDisabled)
	    {
	        _chain.Broadcast(e, notifyDisabled);
	    }

	    public void Dispatch<T>(T e)
	    {
	        Dispatch(e, false);
	    }
	}

	public class SignalChain : System.IDisposable
	{
	    UnityEngine.Transform _root;

	    public SignalChain(UnityEngine.Transform root)
	    {
	        _root = root;
	        SignalRoot.Instance.AddRoot(root);
	    }

	    public void Dispose()
	    {
	        SignalRoot.Instance.RemoveRoot(_root);
	    }

	    public void Broadcast<T>(T e)
	    {
	        Broadcast(e, false);
	    }

	    public void Broadcast<T>(T e, bool notifyDisabled)
	    {
	        // Roots returns an array copy of the keys, so removing a dead root inside the loop
	        // does not upset the enumeration.
	        var roots = SignalRoot.Instance.Roots;
	        foreach (var root in roots)
	        {
	            // Unity's == reports a destroyed Transform as null, so its count is decremented
	            // here.
	            if (root == null)
	            {
	                SignalRoot.Instance.RemoveRoot(root);
	            }
	            else
	            {
	                // notifyDisabled is passed as includeInactive, so inactive objects are reached
	                // only when it is true.
	                var mbs = root.GetComponentsInChildren<UnityEngine.MonoBehaviour>(notifyDisabled);
	                foreach (var mb in mbs)
	                {
	                    if (mb is IChainListener)
	                    {
	                        (mb as IChainListener).Listen(e);
	                    }
	                }
	            }
	        }

	        // Listeners added through AddSingleton get every broadcast, after the hierarchy
	        // listeners, whatever roots are registered.
	        foreach (var listener in SignalRoot.Instance.SingletonReceivers)
	        {
	            listener.Listen(e);
	        }
	    }
	}

	public class SignalRoot
	{
	    static SignalRoot root;

	    /// <summary>
	    /// Number of chains currently holding each root.
	    /// </summary>
	    Dictionary<UnityEngine.Transform, int> roots;
	    List<IChainListener> singletons;

	    public SignalRoot()
	    {
	        roots = new Dictionary<UnityEngine.Transform, int>();
	        singletons = new List<IChainListener>();
	    }

	    public static SignalRoot Instance
	    {
	        get
	        {
	            if (root == null)
	            {
	                root = new SignalRoot();
	            }
	            return root;
	        }
	    }

	    public UnityEngine.Transform[] Roots
	    {
	        get { return roots.Keys.ToArray(); }
	    }

	    public List<IChainListener> SingletonReceivers
	    {
	        get { return singletons; }
	    }

	    public void AddSingleton(IChainListener listener)
	    {
	        singletons.Add(listener);
	    }

	    public void AddRoot(UnityEngine.Transform root)
	    {
	        if (roots.ContainsKey(root))
	        {
	            roots[root]++;
	        }
	        else
	        {
	            roots.Add(root, 1);
	        }
	    }

	    /// <summary>
	    /// Unknown roots are ignored, and an entry is removed only when its count falls to zero.
	    /// </summary>
	    public void RemoveRoot(UnityEngine.Transform root)
	    {
	        if (roots.ContainsKey(root))
	        {
	            roots[root]--;
	            if (roots[root] == 0)
	            {
	                roots.Remove(root);
	            }
	        }
	    }
	}
}
