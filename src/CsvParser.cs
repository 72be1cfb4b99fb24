/*
 * Turns comma-separated text into a sequence of field strings, reading tokens lazily from a
 * StreamTokenizer over a stream or a string. Quote tokens only flip a flag and are dropped, so
 * commas between two quotes stay inside the field.
 */
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class CsvParser : IEnumerable<string>
{
    private StreamTokenizer _tokenizer;

    public CsvParser (Stream data)
    {
        _tokenizer = new StreamTokenizer (new StreamReader (data));
    }

    public CsvParser (string data)
    {
        _tokenizer = new StreamTokenizer (new StringReader (data));
    }

    IEnumerator IEnumerable.GetEnumerator ()
    {
        return GetEnumerator ();
    }

    /// <summary>
    /// Example: a,"b,c",d yields a, then b,c, then d. An empty field between two commas yields an
    /// empty string, but a trailing empty field is never yielded, because the final flush needs a
    /// non-empty buffer.
    /// </summary>
    public IEnumerator<string> GetEnumerator ()
    {
        bool inQuote = false;
        StringBuilder result = new StringBuilder ();

        foreach (Token token in _tokenizer) {
            switch (token.Type) {
                case TokenType.Comma:
                    if (inQuote) {
                        result.Append (token.Value);
                    } else {
                        yield return result.ToString ();
                        result.Length = 0;
                    }
                    break;
                case TokenType.Quote:
                    inQuote = !inQuote;
                    break;
                case TokenType.Value:
                    result.Append (token.Value);
                    break;
                default:
                    throw new System.InvalidOperationException (
                        "Unknown token type: " + token.Type);
            }
        }
        if (result.Length > 0) {
            yield return result.ToString ();
        }
    }
}
