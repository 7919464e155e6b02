/*
 * Reads a message's tokens (split by '|') one after another. Past the end NextToken gives "".
 * The second constructor argument is the number of tokens already read (a reply line starts after
 * its seq and type).
 */
public class MSG_paser
{
	private string[] m_tokens;
	private int m_pos;

	public MSG_paser(string _text, int _start)
	{
		m_tokens = (_text ?? string.Empty).Split('|');
		m_pos = _start;
	}

	public string NextToken()
	{
		return m_pos < m_tokens.Length ? m_tokens[m_pos++] : string.Empty;
	}

	public void Skip(int _count)
	{
		m_pos += _count;
	}

	// 읽지 않은 나머지
	public string GetText()
	{
		return m_pos < m_tokens.Length ? string.Join("|", m_tokens, m_pos, m_tokens.Length - m_pos) : string.Empty;
	}
}
