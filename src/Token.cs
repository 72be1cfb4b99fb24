/// <summary>
/// One token that StreamTokenizer reads: its type and its text.
/// </summary>
public class Token
{
    public Token(TokenType type, string value)
    {
        Type = type;
        Value = value;
    }

    public TokenType Type { get; private set; }
    public string Value { get; private set; }
}
