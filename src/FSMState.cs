/*
 * Base for behaviour states. Registration stores the owner as Entity; by default a state never
 * activates, ends at once, and throws when asked for its ID.
 */
using UnityEngine;

[System.Serializable] public class FSMState<T, U>
{
    [HideInInspector] protected T Entity;

    public void RegisterState(T entity)
    {
        Entity = entity;
    }

    public virtual U StateID { get { throw new System.ArgumentException("State ID not spicified in child class"); } }

	public virtual bool IsActive(){return false;}

    public virtual bool IsEnded() { return true; }

	public virtual void Enter(){}

	public virtual void Execute(){}

	public virtual void Exit(){}
}
