/*
 * Rewrites the game's Assembly-CSharp.dll with Mono.Cecil so that every return of each listed game
 * method first calls into a MeldeRia singleton, and copies or removes the patch's files. Check
 * reports whether the DLL already references MeldeRia. Setup edits every hook in memory, then
 * backs up the DLL, copies the patch files and writes the DLL. Unstall restores that backup.
 * form_handler must be set before any of them runs, and not_found_class and not_found_method are
 * set before the message that reports them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace Patch_GUI
{
    /// <summary>
    /// Checks, installs and removes the patch in the game's DLL, and tells the form at form_handler
    /// how it goes through MainForm's message ids.
    /// </summary>
    public static class Logic
    {
        /// <summary>
        /// Send looks the control up through this handle, so it must belong to a form of this
        /// process.
        /// </summary>
        public static IntPtr form_handler;
        /// <summary>
        /// 1 takes string key 34 for the program name; any other value takes key 0.
        /// </summary>
        public static int GameType;
        /// <summary>
        /// Set only just before FORM_MSG_DLL_CLASS_NOT_FOUND, and never cleared, so it keeps the
        /// last miss.
        /// </summary>
        public static string not_found_class;
        public static string not_found_method;

        /// <summary>
        /// Game class, game method, MeldeRia class, its member, and the game method's arguments
        /// passed to it (0 is this). The member is reached through its class's GetInstance().
        /// </summary>
        static readonly string[][] hooks = {
            new[] { "GameMgr", "Start", "SenSavMgr", "loadSav", "" },
            new[] { "GameMgr", "Start", "SenResMgr", "RegisterAssets", "" },
            new[] { "GameMgr", "Start", "SenResMgr", "LoadJsonText", "" },
            new[] { "MyPageMenu", "Setup", "SenSettingUI", "my_page_items", "2" },
            new[] { "MyPageMenu", "Setup", "SenSettingUI", "CreateSettingUI", "1" },
            new[] { "MyPageMenu", "Setup", "SenHttpMgr", "SendSignInRequest", "" },
            new[] { "MyPageMenu", "Setup", "SenHttpMgr", "SendMasterTenThousandRequest", "" },
            new[] { "MyPageMenu", "Setup", "SenHttpMgr", "SendMasterRankRequest", "0" },
            new[] { "DeckListItem", "SetDeck", "SenDeckFrameUI", "CreateDeckFrameUI", "12" },
            new[] { "BattleResult", "Finish", "SenSavMgr", "UpdateDeckMatches", "12" },
            new[] { "ShopCardPack", "Setup", "SenShopUI", "CreateCardPackButtonUI", "1" },
            new[] { "ShopCardPack", "Buy", "SenSavMgr", "UpdateCardPackSum", "12" },
        };

        /// <summary>
        /// Indexed by a digit of a hook's argument list minus '0', so only digits 0 to 3 have an
        /// opcode.
        /// </summary>
        static readonly OpCode[] load_args = { OpCodes.Ldarg_0, OpCodes.Ldarg_1, OpCodes.Ldarg_2, OpCodes.Ldarg_3 };

        // The engine's data folder: the program's file name without extension, plus "_Data".
        static string DataPath
        {
            // A relative path, so it resolves against the current directory; a program file
            // "Game.exe" gives "Game_Data".
            get { return Path.GetFileNameWithoutExtension(StringTable.Get(GameType == 1 ? 34 : 0)) + "_Data"; }
        }

        static string DllPath
        {
            get { return DataPath + "/Managed/Assembly-CSharp.dll"; }
        }

        // The patch's files, each with the path it has in the data folder.
        static IEnumerable<string[]> PatchFiles()
        {
            // GetFiles returns paths that start with patch_path, so cutting that prefix off leaves
            // the file's place in the data folder, for example "P/Managed/MeldeRia.dll" goes to
            // "Game_Data/Managed/MeldeRia.dll".
            string patch_path = StringTable.Get(52);
            return Directory.GetFiles(patch_path, "*", SearchOption.AllDirectories)
                .Select(file => new[] { file, DataPath + file.Substring(patch_path.Length) });
        }

        // Runs the form's WndProc for the message on this thread, the form's own.
        static void Send(int msg)
        {
            // The message has no parameters. It is delivered directly, so the form has handled it,
            // and has read any field set just before, by the time Send returns.
            Message m = Message.Create(form_handler, msg, IntPtr.Zero, IntPtr.Zero);
            Control.FromHandle(form_handler).WindowTarget.OnMessage(ref m);
        }

        static AssemblyDefinition Read(string path)
        {
            try {
                // The bytes are read into memory, so the reader does not keep the file open and
                // game.Write can later replace it at the same path.
                return AssemblyDefinition.ReadAssembly(new MemoryStream(File.ReadAllBytes(path)));
            } catch (Exception) {
                // Any failure, including a missing file, is reported as a broken DLL; each caller
                // stops on null.
                Send(MainForm.FORM_MSG_DLL_BROKEN);
                return null;
            }
        }

        public static void Check()
        {
            Send(MainForm.FORM_MSG_CHECK_START);
            AssemblyDefinition game = Read(DllPath);
            if (game == null) return;

            // Setup's imports add this reference, so its presence marks the DLL as patched.
            bool patched = game.MainModule.AssemblyReferences.Any(r => r.Name == "MeldeRia");
            Send(patched ? MainForm.FORM_MSG_CHECK_UNSTALL : MainForm.FORM_MSG_CHECK_SETUP);
        }

        public static void Setup()
        {
            Send(MainForm.FORM_MSG_SETUP_START);
            AssemblyDefinition game = Read(DllPath);
            if (game == null) return;
            // The patch DLL is read from the patch folder, not from the game's data folder.
            AssemblyDefinition patch = Read(StringTable.Get(52) + "/Managed/MeldeRia.dll");
            if (patch == null) return;
            ModuleDefinition module = game.MainModule;
            GameImporter importer = new GameImporter(module);

            foreach (string[] hook in hooks)
            {
                // hook[0] is matched as a full type name, so these game classes are looked up with
                // no namespace.
                TypeDefinition type = module.GetType(hook[0]);
                if (type == null)
                {
                    not_found_class = hook[0];
                    Send(MainForm.FORM_MSG_DLL_CLASS_NOT_FOUND);
                    // Nothing has been written yet; the hooks already added exist only in memory.
                    return;
                }
                // Only the first method with the name and a body is hooked.
                MethodDefinition method = type.Methods.FirstOrDefault(m => m.Name == hook[1] && m.HasBody);
                if (method == null)
                {
                    not_found_method = hook[0] + "." + hook[1];
                    Send(MainForm.FORM_MSG_DLL_METHOD_NOT_FOUND);
                    return;
                }

                TypeDefinition sen_type = patch.MainModule.GetType("MeldeRia." + hook[2]);
                // hook[3] is a field if the class has a field of that name; otherwise it is a
                // method. Exactly one of field_ref and method_ref below is set.
                FieldDefinition field = sen_type.Fields.FirstOrDefault(f => f.Name == hook[3]);
                MethodReference get_instance = importer.ImportReference(sen_type.Methods.First(m => m.Name == "GetInstance"), null);
                FieldReference field_ref = field == null ? null : importer.ImportReference(field, null);
                MethodReference method_ref = field != null ? null : importer.ImportReference(sen_type.Methods.First(m => m.Name == hook[3]), null);

                // Short branches become long ones, so the inserted instructions cannot push a
                // target out of a short branch's range; OptimizeMacros shortens them again where
                // they fit.
                method.Body.SimplifyMacros();
                ILProcessor il = method.Body.GetILProcessor();
                // The rets are listed first because the insertions below change the collection.
                foreach (Instruction ret in method.Body.Instructions.Where(i => i.OpCode == OpCodes.Ret).ToList())
                {
                    // The ret becomes the hook's first instruction, so that branches to it run the hook too.
                    il.InsertAfter(ret, il.Create(OpCodes.Ret));
                    il.InsertAfter(ret, field_ref != null ? il.Create(OpCodes.Stfld, field_ref) : il.Create(OpCodes.Callvirt, method_ref));
                    foreach (char arg in hook[4].Reverse())
                    {
                        // Each insert lands right after ret, ahead of earlier ones, hence the
                        // reversal. For "12" the result is ret, ldarg.1, ldarg.2, callvirt, ret.
                        il.InsertAfter(ret, il.Create(load_args[arg - '0']));
                    }
                    // The old ret now calls GetInstance, so the sequence is: take the singleton,
                    // load the arguments, then store the field or call the member, and return.
                    ret.OpCode = OpCodes.Call;
                    ret.Operand = get_instance;
                }
                method.Body.OptimizeMacros();
            }

            // The backup is made before anything in the game folder changes; Unstall moves it
            // back.
            File.Copy(DllPath, DllPath + ".bak", true);
            foreach (string[] file in PatchFiles())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file[1]));
                File.Copy(file[0], file[1], true);
            }
            // The DLL is written last, after the patch files are in place.
            game.Write(DllPath);
            Send(MainForm.FORM_MSG_SETUP_END);
        }

        public static void Unstall()
        {
            Send(MainForm.FORM_MSG_UNSTALL_START);
            File.Delete(DllPath);
            // This needs the .bak that Setup made.
            File.Move(DllPath + ".bak", DllPath);
            foreach (string[] file in PatchFiles())
            {
                // Only the copied files are removed; folders that Setup created stay.
                File.Delete(file[1]);
            }
            Send(MainForm.FORM_MSG_UNSTALL_END);
        }
    }

    /// <summary>
    /// Imports MeldeRia's members into the game's module, keeping the game's own types that they
    /// name in the module, not in a reference of the game to itself.
    /// </summary>
    class GameImporter : DefaultMetadataImporter
    {
        public GameImporter(ModuleDefinition module) : base(module) { }

        protected override IMetadataScope ImportScope(TypeReference type)
        {
            // MeldeRia is built against the game, so its game types name the game's assembly.
            // Mapping that scope to the module keeps them local instead of adding a reference from
            // the game to itself.
            return type.Scope.Name == module.Assembly.Name.Name ? module : base.ImportScope(type);
        }
    }
}
