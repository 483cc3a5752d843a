/*
 * Keeps a parent-and-children tree of managers and gives each one a fixed set of lifecycle calls.
 * SetParent and RemoveChild keep both sides of a link in step. Each public lifecycle method
 * forwards to a protected virtual that does nothing, or returns true, unless overridden; Update
 * alone is itself virtual.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every manager and scene: a node in a tree of managers. Initialize, Update, Pause, Unpause
/// and Dispose call the overrides that subclasses write.
/// </summary>
public class Manager : Object
{
    private Manager m_parent = null;
    public Manager Parent
    {
        get { return m_parent; }
    }

    /// <summary>
    /// Null until the first child is added, so callers of Children must handle null.
    /// </summary>
    private List<Manager> m_children = null;
    public List<Manager> Children
    {
        get { return m_children; }
    }

    public void SetParent(Manager parent)
    {
        // Detaching first means that calling SetParent again with the same parent moves this
        // manager to the end of its children; passing null only detaches.
        if (m_parent != null && m_parent.m_children != null)
            m_parent.m_children.Remove(this);

        m_parent = parent;

        if (m_parent == null)
            return;

        if (m_parent.m_children == null)
            m_parent.m_children = new List<Manager>();

        if (!m_parent.m_children.Contains(this))
            m_parent.m_children.Add(this);
    }

    public void RemoveChild(Manager child)
    {
        if (m_children != null && m_children.Remove(child) && child.m_parent == this)
            child.m_parent = null;
    }

    public void Initialize(params object[] param)
    {
        _Initialize(param);
    }

    public bool HasInitialized()
    {
        return _HasInitialized();
    }

    public virtual void Update(float dt)
    {
        _Update(dt);
    }

    public void Pause()
    {
        _Pause();
    }

    public void Unpause()
    {
        _Unpause();
    }

    public void Dispose()
    {
        _Dispose();
    }

    protected virtual void _Initialize(params object[] param) { }
    protected virtual bool _HasInitialized() { return true; }
    protected virtual void _Update(float dt) { }
    protected virtual void _Pause() { }
    protected virtual void _Unpause() { }
    protected virtual void _Dispose() { }
}
