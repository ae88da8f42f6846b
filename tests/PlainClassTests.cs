/*
 * Checks three helpers that need no game scene. The first is SHA-256 hashing into lowercase hex.
 * The second turns an HTML page into a header and a plain-text body with numbered list items. The
 * third is traceback integration objects, which must report their names, version and native
 * library paths.
 */
using System;
using Soomla.Traceback;
using Soomla.Traceback.Integrations;
using TALNETRO;
using Xunit;

public class PlainClassTests
{
	[Fact]
	public void Sha256HashIsLowercaseHexOfUtf8Bytes()
	{
		// Expected values computed with sha256sum / Python's hashlib.
		Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", CryptoSHAHashHelper.getHashSha256("abc"));
		// The check mark is outside ASCII, so this case shows that the hash is taken over the
		// UTF-8 encoding of the string.
		Assert.Equal("a4aad79dd20a0f67ecccd23bcfd9e8d3c2629f14a2a4b6cf0dea8014b687d12b", CryptoSHAHashHelper.getHashSha256("jelly \u2713"));
	}

	[Fact]
	public void HtmlPageBecomesHeaderAndNumberedBody()
	{
		var page = new ConvertHTMLToString("<html><head></head><body><h1>BIG TIME - Rules</h1><br>Read <b>these</b>.<ol><li>First</li><li><u>Second</u></li></ol></body></html>");
		string nl = Environment.NewLine;
		// The header keeps only the text after the " - " in the h1, so "BIG TIME - Rules" gives
		// "Rules".
		Assert.Equal("Rules", page.header);
		// Inline tags such as b and u are dropped and their text is kept. List items are numbered
		// from 1, and paragraphs and items are separated by a blank line.
		Assert.Equal("Read these." + nl + nl + "1. First" + nl + nl + "2. Second", page.body);
		page = new ConvertHTMLToString("<body><h1>Steps</h1><ol><li>First</li><li>Second</li></ol></body>");
		// When the body has no text before the list, it starts directly with "1.", with no leading
		// blank lines.
		Assert.Equal("1. First" + nl + nl + "2. Second", page.body);
	}

	[Theory]
	[InlineData(typeof(AdColonyTracebackIntegration), "adcolony", "AdColony", "5.1.1", "AdColonyTracebackIntegration")]
	[InlineData(typeof(UnityAdsTracebackIntegration), "unityads", "UnityAds", "5.2.0", "UnityAdsTracebackIntegration")]
	public void TracebackIntegrationsDescribeThemselves(Type type, string name, string display, string version, string lib)
	{
		// The SDK creates integrations through their private constructors.
		var integration = (NativeTracebackIntegration)Activator.CreateInstance(type, nonPublic: true);
		Assert.Equal(name, integration.GetIntegrationName());
		Assert.Equal(display, integration.GetIntegrationDisplayName());
		Assert.Equal(version, integration.GetIntegrationVersion());
		// The same library name is used for both the iOS .a path and the Android .jar path.
		Assert.Equal(new[] { "Plugins/iOS/SoomlaTraceback/lib" + lib + ".a", "Plugins/Android/SoomlaTraceback/libs/" + lib + ".jar" }, integration.GetDependencies());
		Assert.Equal("", integration.GetiOSClassName());
		Assert.Equal("", integration.GetAndroidClassName());
		// Each call returns a new array, so a caller can change the result without affecting later
		// calls.
		Assert.NotSame(integration.GetDependencies(), integration.GetDependencies());
	}
}
