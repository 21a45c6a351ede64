/*
 * Carries one page of a key list to event handlers: the total count, the page offset, string lists
 * of names, aliases, tags and errors, and a filter flag. All values are set through the
 * constructors and private setters, so they cannot change after construction.
 */
using System;
using System.Collections.Generic;

internal sealed class KeyListEventArgs : EventArgs
{
    private bool _isFiltered;
    private int _totalCount;
    private List<string> _names;
    private List<string> _aliases;
    private int _offset;
    private List<string> _tags;
    private List<string> _errors;

    /// <summary>
    /// Only the filter flag is set here; the counts stay 0 and every list getter returns null.
    /// </summary>
    public KeyListEventArgs(bool isFiltered)
    {
        SetIsFiltered(isFiltered);
    }

    /// <summary>
    /// The lists are stored as given, not copied, so later changes made by the caller show through
    /// the getters.
    /// </summary>
    public KeyListEventArgs(int totalCount, int offset, List<string> names, List<string> aliases, List<string> tags, List<string> errors, bool isFiltered = false)
    {
        SetTotalCount(totalCount);
        SetOffset(offset);
        SetNames(names);
        SetAliases(aliases);
        SetTags(tags);
        SetErrors(errors);
        SetIsFiltered(isFiltered);
    }

    internal bool GetIsFiltered()
    {
        return _isFiltered;
    }

    private void SetIsFiltered(bool value)
    {
        _isFiltered = value;
    }

    internal int GetTotalCount()
    {
        return _totalCount;
    }

    private void SetTotalCount(int value)
    {
        _totalCount = value;
    }

    internal List<string> GetNames()
    {
        return _names;
    }

    private void SetNames(List<string> value)
    {
        _names = value;
    }

    internal List<string> GetAliases()
    {
        return _aliases;
    }

    private void SetAliases(List<string> value)
    {
        _aliases = value;
    }

    internal int GetOffset()
    {
        return _offset;
    }

    private void SetOffset(int value)
    {
        _offset = value;
    }

    internal List<string> GetTags()
    {
        return _tags;
    }

    private void SetTags(List<string> value)
    {
        _tags = value;
    }

    internal List<string> GetErrors()
    {
        return _errors;
    }

    private void SetErrors(List<string> value)
    {
        _errors = value;
    }
}
