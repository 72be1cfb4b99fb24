/*
 * Splits text from a TextReader into Quote, Comma and Value tokens one character at a time, for
 * CsvParser to consume. Any other character collects in a buffer, which is emitted as one Value
 * token just before the next separator token.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class StreamTokenizer : IEnumerable<Token>
{
    private TextReader _reader;

    public StreamTokenizer(TextReader reader)
    {
        _reader = reader;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<Token> GetEnumerator()
    {
        StringBuilder chunk = new StringBuilder();
        string line;

        // ReadLine strips the line break and the buffer is not flushed at a line end, so text on
        // either side of a break joins into one Value token.
        while((line = _reader.ReadLine()) != null)
        {
            for(int i = 0; i < line.Length; i++)
            {
                char read = line[i];

                switch(read)
                {
                    case '"':
                    case '\'':
                        // Double and single quote characters both count as quotes.
                        if(chunk.Length > 0)
                            yield return new Token(TokenType.Value, chunk.ToString());
                        chunk.Length = 0;
                        yield return new Token(TokenType.Quote, read.ToString());
                        break;
                    case ',':
                        if(chunk.Length > 0)
                            yield return new Token(TokenType.Value, chunk.ToString());
                        chunk.Length = 0;
                        yield return new Token(TokenType.Comma, read.ToString());
                        break;
                    default:
                        chunk.Append(read);
                        break;
                }
            }
        }

        // Flushes any text after the last separator; empty input yields no tokens at all.
        if(chunk.Length > 0)
            yield return new Token(TokenType.Value, chunk.ToString());
    }
}
