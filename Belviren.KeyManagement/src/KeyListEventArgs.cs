/*
 * Carries one report of a key server search to event handlers: the processed count, the page
 * offset, string lists of the key ids found and of the successful imports, fingerprints and key
 * ids, and a cancelled flag. All values are set through the
 * constructors and private setters, so they cannot change after construction.
 */
using System;
using System.Collections.Generic;

internal sealed class KeyListEventArgs : EventArgs
{
    private bool _isCancelled;
    private int _processedCount;
    private List<string> _foundKeyIds;
    private List<string> _successfulImports;
    private int _offset;
    private List<string> _successfulFingerprints;
    private List<string> _successfulKeyIds;

    /// <summary>
    /// Only the cancelled flag is set here; the counts stay 0 and every list getter returns null.
    /// </summary>
    public KeyListEventArgs(bool isCancelled)
    {
        SetIsCancelled(isCancelled);
    }

    /// <summary>
    /// The lists are stored as given, not copied, so later changes made by the caller show through
    /// the getters.
    /// </summary>
    public KeyListEventArgs(int processedCount, int offset, List<string> foundKeyIds, List<string> successfulImports, List<string> successfulFingerprints, List<string> successfulKeyIds, bool isCancelled = false)
    {
        SetProcessedCount(processedCount);
        SetOffset(offset);
        SetFoundKeyIds(foundKeyIds);
        SetSuccessfulImports(successfulImports);
        SetSuccessfulFingerprints(successfulFingerprints);
        SetSuccessfulKeyIds(successfulKeyIds);
        SetIsCancelled(isCancelled);
    }

    internal bool GetIsCancelled()
    {
        return _isCancelled;
    }

    private void SetIsCancelled(bool value)
    {
        _isCancelled = value;
    }

    internal int GetProcessedCount()
    {
        return _processedCount;
    }

    private void SetProcessedCount(int value)
    {
        _processedCount = value;
    }

    internal List<string> GetFoundKeyIds()
    {
        return _foundKeyIds;
    }

    private void SetFoundKeyIds(List<string> value)
    {
        _foundKeyIds = value;
    }

    internal List<string> GetSuccessfulImports()
    {
        return _successfulImports;
    }

    private void SetSuccessfulImports(List<string> value)
    {
        _successfulImports = value;
    }

    internal int GetOffset()
    {
        return _offset;
    }

    private void SetOffset(int value)
    {
        _offset = value;
    }

    internal List<string> GetSuccessfulFingerprints()
    {
        return _successfulFingerprints;
    }

    private void SetSuccessfulFingerprints(List<string> value)
    {
        _successfulFingerprints = value;
    }

    internal List<string> GetSuccessfulKeyIds()
    {
        return _successfulKeyIds;
    }

    private void SetSuccessfulKeyIds(List<string> value)
    {
        _successfulKeyIds = value;
    }
}
