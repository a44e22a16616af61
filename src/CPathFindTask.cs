/*
 * Runs one search from st to ed on m_pMachine, passes the resulting state and ed to
 * OnPathFindState if one is set, and returns false only when that state is ExpandTooMuch.
 */
using UnityEngine;

public class CPathFindTask
{
    public PathFindMachine m_pMachine;
    public Vector3 st;
    public Vector3 ed;
    public delegate void FnPathFindState(PathFindState state, Vector3 targetpos);
    public FnPathFindState OnPathFindState;
    public bool DoTask()
    {
        PathFindState state = m_pMachine.FindPath(st, ed);
        if (OnPathFindState != null)
        {
            OnPathFindState(state, ed);
        }
        return !(state == PathFindState.ExpandTooMuch);
    }
}
