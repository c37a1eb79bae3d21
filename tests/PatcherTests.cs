/*
 * Tests the patcher's MainForm and Logic in a game folder that Env.GameFolder prepares, with all
 * paths relative to that folder. MainForm checks the folder when created and enables Setup or
 * Uninstall according to its state, and clicking a button runs Logic while the test collects the
 * message boxes shown. Setup rewrites Assembly-CSharp.dll with Mono.Cecil, appending calls into
 * MeldeRia managers to chosen game methods, and the tests read those instruction tails back. Where
 * Logic is driven directly, a Recorder window receives the message ids that Logic sends to
 * form_handler.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Patch_GUI;
using Xunit;

public class PatcherTests
{
	/// <summary>
	/// The game DLL's path in the game folder; Setup keeps its backup beside it with a .bak suffix.
	/// </summary>
	const string Dll = "str0_Data/Managed/Assembly-CSharp.dll";

	// Records the ids that Logic sends, where MainForm would show a message and end.
	class Recorder : Form
	{
		public readonly List<int> messages = new List<int>();

		protected override void WndProc(ref Message m)
		{
			// Base handling runs first so the window keeps working; the checked range must also
			// take in the start messages, since the tests expect CHECK_START and SETUP_START among
			// the records.
			base.WndProc(ref m);
			if (m.Msg >= MainForm.FORM_MSG_DLL_BROKEN && m.Msg <= MainForm.FORM_MSG_DLL_METHOD_NOT_FOUND) messages.Add(m.Msg);
		}
	}

	/// <summary>
	/// Controls are keyed by their StringTable text, so a button is found from its string id.
	/// </summary>
	static Control Button(Form form, int name) { return form.Controls[StringTable.Get(name)]; }

	// Shows the form and clicks the button; returns the texts of the message boxes that it shows.
	static List<string> Click(Form form, int name)
	{
		// PerformClick does nothing on a control that can't be selected, so the form must be shown
		// first.
		form.Show();
		return Env.Answer(((Button)Button(form, name)).PerformClick);
	}

	// Starts the patcher in the current folder and clicks Setup.
	public static MainForm SetUp()
	{
		MainForm form = new MainForm();
		// Setup must show exactly one message box, holding the success text.
		Assert.Equal(new[] { SenRes.MeldeRiaSetupSuccess }, Click(form, 70));
		return form;
	}

	[Fact]
	public void StartChecksEitherBuildsGameDll()
	{
		string dir = Env.GameFolder();
		// Renaming both the executable and its data folder makes Logic report game type 1, and
		// with nothing patched only Setup is enabled.
		File.Move("str0", "str34");
		Directory.Move("str0_Data", "str34_Data");
		using (MainForm form = new MainForm()) {
			Assert.Equal(1, Logic.GameType);
			Assert.True(Button(form, 70).Enabled);
			Assert.False(Button(form, 100).Enabled);
		}
	}

	[Fact]
	public void SetupWritesEveryHook_KeepsABackup_AndCopiesThePatch()
	{
		string dir = Env.GameFolder();
		byte[] original = File.ReadAllBytes(Dll);
		using (MainForm form = SetUp()) {
			Assert.False(Button(form, 70).Enabled);
			Assert.True(Button(form, 100).Enabled);
		}
		// The backup holds the DLL's bytes from before patching.
		Assert.Equal(original, File.ReadAllBytes(Dll + ".bak"));
		Assert.True(File.Exists("str0_Data/Managed/MeldeRia.dll"));
		Assert.True(File.Exists("str0_Data/patch/json/string.json"));

		ModuleDefinition module = ModuleDefinition.ReadModule(Dll);
		// The patched DLL must not reference its own assembly, so the methods imported while
		// patching resolve inside the module.
		Assert.DoesNotContain(module.AssemblyReferences, r => r.Name == module.Assembly.Name.Name);
		// Lists a method's instructions from its first GetInstance call to the end, members as
		// Type::Name and other instructions by opcode; this is the appended hook tail, where
		// ldarg.N passes the game method's own arguments on.
		string Hooks(string type, string method) {
			return string.Join(" ", module.GetType(type).Methods.First(m => m.Name == method).Body.Instructions
				.SkipWhile(i => !(i.Operand is MethodReference && ((MethodReference)i.Operand).Name == "GetInstance"))
				.Select(i => i.Operand is MemberReference ? ((MemberReference)i.Operand).DeclaringType.Name + "::" + ((MemberReference)i.Operand).Name : i.OpCode.Name));
		}
		Assert.Equal("SenSavMgr::GetInstance SenSavMgr::loadSav SenResMgr::GetInstance SenResMgr::RegisterAssets"
			+ " SenResMgr::GetInstance SenResMgr::LoadJsonText ret", Hooks("GameMgr", "Start"));
		Assert.Equal("SenSettingUI::GetInstance ldarg.2 SenSettingUI::my_page_items SenSettingUI::GetInstance ldarg.1 SenSettingUI::CreateSettingUI"
			+ " SenHttpMgr::GetInstance SenHttpMgr::SendSignInRequest SenHttpMgr::GetInstance SenHttpMgr::SendMasterTenThousandRequest"
			+ " SenHttpMgr::GetInstance ldarg.0 SenHttpMgr::SendMasterRankRequest ret", Hooks("MyPageMenu", "Setup"));
		Assert.Equal("SenDeckFrameUI::GetInstance ldarg.1 ldarg.2 SenDeckFrameUI::CreateDeckFrameUI ret", Hooks("DeckListItem", "SetDeck"));
		Assert.Equal("SenSavMgr::GetInstance ldarg.1 ldarg.2 SenSavMgr::UpdateDeckMatches ret", Hooks("BattleResult", "Finish"));
		Assert.Equal("SenShopUI::GetInstance ldarg.1 SenShopUI::CreateCardPackButtonUI ret", Hooks("ShopCardPack", "Setup"));
		Assert.Equal("SenSavMgr::GetInstance ldarg.1 ldarg.2 SenSavMgr::UpdateCardPackSum ret", Hooks("ShopCardPack", "Buy"));

		// A new form finds the DLL patched and enables Uninstall.
		using (MainForm form = new MainForm()) {
			Assert.True(Button(form, 100).Enabled);
		}
	}

	[Fact]
	public void UnstallPutsTheGameDllBackAndDeletesThePatch()
	{
		string dir = Env.GameFolder();
		byte[] original = File.ReadAllBytes(Dll);
		SetUp().Dispose();
		using (MainForm form = new MainForm()) {
			Assert.Equal(new[] { SenRes.MeldeRiaUnstallSuccess }, Click(form, 100));
			Assert.True(Button(form, 70).Enabled);
		}
		// Uninstall copies the backup's bytes back, then removes the backup along with the copied
		// patch files.
		Assert.Equal(original, File.ReadAllBytes(Dll));
		Assert.False(File.Exists(Dll + ".bak"));
		Assert.False(File.Exists("str0_Data/Managed/MeldeRia.dll"));
		Assert.False(File.Exists("str0_Data/patch/json/string.json"));
	}

	[Theory]
	[InlineData("ShopCardPack", null, MainForm.FORM_MSG_DLL_CLASS_NOT_FOUND)]
	[InlineData("BattleResult", "Finish", MainForm.FORM_MSG_DLL_METHOD_NOT_FOUND)]
	public void SetupWritesNothingWhenTheGameDllLacksAHookedClassOrMethod(string type, string method, int message)
	{
		string dir = Env.GameFolder();
		// Reading through a MemoryStream leaves no handle on the DLL open when game.Write
		// overwrites it.
		AssemblyDefinition game = AssemblyDefinition.ReadAssembly(new MemoryStream(File.ReadAllBytes(Dll)));
		TypeDefinition hooked = game.MainModule.GetType(type);
		// A null method removes the whole class; otherwise only that method goes.
		if (method == null) game.MainModule.Types.Remove(hooked);
		else hooked.Methods.Remove(hooked.Methods.First(m => m.Name == method));
		game.Write(Dll);
		byte[] lacking = File.ReadAllBytes(Dll);

		using (Recorder form = new Recorder()) {
			// Logic sends its messages to form_handler; GameType 0 is the type of the unrenamed
			// folder.
			Logic.form_handler = form.Handle;
			Logic.GameType = 0;
			Logic.Setup();
			// Setup stops at the missing target after its start message and names it in
			// not_found_class as Type or in not_found_method as Type.Method.
			Assert.Equal(new[] { MainForm.FORM_MSG_SETUP_START, message }, form.messages);
		}
		Assert.Equal(method == null ? type : type + "." + method, method == null ? Logic.not_found_class : Logic.not_found_method);
		// Nothing is written when a target is missing: the bytes are unchanged and there is no
		// backup or patch folder, so every check comes before any write.
		Assert.Equal(lacking, File.ReadAllBytes(Dll));
		Assert.False(File.Exists(Dll + ".bak"));
		Assert.False(Directory.Exists("str0_Data/patch"));
	}

	[Fact]
	public void AGameDllThatIsNoAssemblyIsBroken()
	{
		string dir = Env.GameFolder();
		File.WriteAllText(Dll, "not an assembly");
		using (Recorder form = new Recorder()) {
			Logic.form_handler = form.Handle;
			Logic.GameType = 0;
			Logic.Check();
			Logic.Setup();
			// Check and Setup each report the broken DLL right after their own start message.
			Assert.Equal(new[] { MainForm.FORM_MSG_CHECK_START, MainForm.FORM_MSG_DLL_BROKEN, MainForm.FORM_MSG_SETUP_START, MainForm.FORM_MSG_DLL_BROKEN }, form.messages);
		}
	}
}
