/*
 * Checks MSG_paser on a bar-separated reply: two leading tokens skipped, GetText returning the
 * rest without advancing, and empty strings once exhausted.
 */
using Xunit;

public class MSG_paserTests
{
	[Fact]
	public void Tokens_split_by_bar_skip_and_rest()
	{
		// 응답 줄: seq|TYPE|토큰... 두 토큰 뒤부터 읽는다
		MSG_paser msg = new MSG_paser("7|MAIL_GET|a|b|c|d", 2);
		Assert.Equal("a", msg.NextToken());
		Assert.Equal("b|c|d", msg.GetText());
		msg.Skip(1);
		Assert.Equal("c", msg.NextToken());
		Assert.Equal("d", msg.NextToken());
		Assert.Equal(string.Empty, msg.NextToken());
		Assert.Equal(string.Empty, msg.GetText());
	}
}
