using System.Globalization;
using System.Threading;
using Xunit;

// sysJson as the network layer reads a response (appNetElm_*.Response.Decode) and writes a request body (Request.ToJson).
public class JsonTests
{
	const string Response =
		"{ \"result\": 10000, \"session_id\": \"s-1\", \"next_day_at\": 12345678901, \"rate\": -2.5, \"none\": null,\n" +
		"  \"user\": { \"id\": 7, \"name\": \"player one\", \"flags\": [true, false], \"items\": [1, 2, 3], \"empty\": [], \"obj\": {} },\n" +
		"  \"list\": [ { \"a\": 1 }, { \"a\": 2 } ] }";

	[Fact]
	public void ResponseIsReadBackWithNestedObjectsArraysAndExactLongs()
	{
		sysJson json = new sysJson(Response);
		Assert.Equal(10000, json.GetFieldIntSafe("result"));
		Assert.Equal("s-1", json.GetFieldStringSafe("session_id"));
		Assert.Equal(12345678901L, json.GetFieldLongSafe("next_day_at"));
		Assert.Equal(-2.5f, json.GetFieldFloatSafe("rate"));
		Assert.True(json.GetFieldSafe("none").isNull);
		Assert.Null(json.GetField("none"));

		sysJson user = json.GetFieldSafe("user");
		Assert.Equal(7, user.GetFieldIntSafe("id"));
		Assert.Equal("player one", user.GetFieldStringSafe("name"));
		Assert.True(user.GetFieldSafe("flags")[0].b);
		Assert.False(user.GetFieldSafe("flags")[1].b);
		Assert.Equal(new[] { 1, 2, 3 }, user.GetFieldSafe("items").ToIntArray());
		Assert.True(user.GetFieldSafe("empty").isArray);
		Assert.Equal(0, user.GetFieldSafe("empty").count);
		Assert.True(user.GetFieldSafe("obj").isObject);
		Assert.Equal(0, user.GetFieldSafe("obj").count);

		sysJson[] list = json.GetFieldSafe("list").ToArray();
		Assert.Equal(2, list.Length);
		Assert.Equal(2, list[1].GetFieldIntSafe("a"));
	}

	// A mandatory key that is missing, or a reply that is not an object, throws sysJsonException: ResponseParse turns
	// that into UNKNOWN_RESPONSE. The plain getters give their default instead.
	[Theory]
	[InlineData("{\"result\":10000}")]
	[InlineData("[1,2]")]
	public void MissingMandatoryKeyThrows(string text)
	{
		sysJson json = new sysJson(text);
		Assert.Throws<sysJsonException>(() => json.GetFieldSafe("user"));
		Assert.Throws<sysJsonException>(() => json.GetFieldIntSafe("user"));
		Assert.Equal(5, json.GetFieldInt("user", 5));
	}

	[Fact]
	public void PrintedDocumentParsesBackToTheSameDocument()
	{
		sysJson request = new sysJson();
		request.AddField("uuid", "u-1");
		request.AddField("count", 3);
		request.AddField("id", 12345678901L);
		request.AddField("on", true);
		Assert.Equal("{\"uuid\":\"u-1\",\"count\":3,\"id\":12345678901,\"on\":true}", request.Print());

		// The saved settings (appPlayerPrefs) are printed and parsed again at the next start.
		string printed = new sysJson(Response).Print();
		Assert.Equal(printed, new sysJson(printed).Print());
		Assert.Equal(12345678901L, new sysJson(printed).GetFieldLongSafe("next_day_at"));
	}

	// A device set to a language that writes decimals with a comma (de-DE) reads the reply's -2.5 as -2.5 and prints the
	// saved settings so that they parse back.
	[Fact]
	public void FloatsReadAndPrintTheSameUnderADecimalCommaCulture()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			sysJson json = new sysJson(Response);
			Assert.Equal(-2.5f, json.GetFieldFloatSafe("rate"));
			Assert.Equal(-2.5f, new sysJson(json.Print()).GetFieldFloatSafe("rate"));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	// An int id beyond a float's exact range (16777216) keeps its digits in the printed request and when read back.
	[Fact]
	public void LargeIntKeepsItsDigits()
	{
		sysJson request = new sysJson();
		request.AddField("id", 123456789);
		Assert.Equal("{\"id\":123456789}", request.Print());
		Assert.Equal(123456789, request.GetFieldInt("id"));
		Assert.Equal(123456789, new sysJson(request.Print()).GetFieldIntSafe("id"));
	}

	// A name with a quote or a backslash in it, as a player may type, prints as JSON that reads back the same.
	[Fact]
	public void QuoteAndBackslashInStringsReadBack()
	{
		const string name = "say \"hi, you\" \\o/";
		sysJson request = new sysJson();
		request.AddField("name", name);
		sysJson names = new sysJson(sysJson.Type.ARRAY);
		names.Add(name);
		request.AddField("names", names);
		request.AddField("count", 3);

		sysJson back = new sysJson(request.Print());
		Assert.Equal(name, back.GetFieldStringSafe("name"));
		Assert.Equal(name, back.GetFieldSafe("names")[0].str);
		Assert.Equal(3, back.GetFieldIntSafe("count"));
	}
}
