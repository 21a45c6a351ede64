/*
 * Base for subkeys: they list with record type "sub", hold a primary key that only derived types
 * can set, and match searches through KeySearch.
 */
namespace Belviren.GPG;

public abstract class SubKey : Key
{
    private PrimaryKey _primaryKey;

    protected SubKey() : base()
    {
    }

    protected override string KeyTyp { get; } = "sub";

    public PrimaryKey PrimaryKey
    {
        get => _primaryKey;
        protected set => _primaryKey = value;
    }

    public override bool IsMatchingSearch(string search, bool isRegExp = false, bool allowIncompleteKeyID = false)
    {
        return KeySearch(search, allowIncompleteKeyID);
    }
}
