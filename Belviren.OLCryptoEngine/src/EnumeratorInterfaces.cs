/*
 * Enumeration contracts: an untyped core (move, current object, reset), a typed enumerator that
 * adds a typed current value and restart, and sources that supply enumerators.
 */
using System.Runtime.CompilerServices;

internal interface ITypedEnumerable<T0> : IEnumeratorSource
{
    ITypedEnumerator<T0> GetEnumerator();
}

internal interface IEnumeratorCore
{
    bool MoveNextItem();
    object CurrentObject();
    void Reset();
}

internal interface ITypedEnumerator<T0> : IEnumeratorCore, IRestartable
{
    [SpecialName]
    new T0 CurrentObject();
}

internal interface IEnumeratorSource
{
    IEnumeratorCore GetEnumeratorCore();
}

internal interface IRestartable
{
    void Restart();
}
