using System;
using System.Collections.Generic;
using System.Linq;

namespace ZuiOSLib
{
	/// <summary>What a shortcut key does; PrideNixProject.CarryOutKeyDownAction carries it out.</summary>
	public enum ShortCutKeyActions
	{
		None,
		Capture,
		StepForward,
		StepBackward,
		GoToFirstFrame,
		GoToLastFrame,
		DeleteFrame,
		Undo,
		Redo,
		SaveProject,
		NewProject,
		OpenProject,
		CloseProject
	}

	/// <summary>The state the program is in; a key acts only in its own mode.</summary>
	public enum ShortCutKeyModes { Standard }

	/// <summary>
	/// A key with its modifiers, its action and its mode. KeyCode is the WPF key number; a key
	/// made without one (KeyCode 0) is known by its character.
	/// </summary>
	[Serializable]
	public class ZuShortCutKey
	{
		public ShortCutKeyActions action { get; set; }
		public ShortCutKeyModes ShortCutKeyMode { get; set; }
		public int KeyCode { get; set; }
		public char characterCode { get; set; }
		public bool shift { get; set; }
		public bool CtrlOrCommand { get; set; }

		public ZuShortCutKey(int keyCode, bool shift, bool ctrlOrCommand, ShortCutKeyActions action, ShortCutKeyModes mode)
		{
			KeyCode = keyCode;
			this.shift = shift;
			CtrlOrCommand = ctrlOrCommand;
			this.action = action;
			ShortCutKeyMode = mode;
		}

		public bool Matches(char character, int keyCode, bool shift, bool ctrlOrCommand, ShortCutKeyModes mode)
		{
			return (KeyCode != 0 ? KeyCode == keyCode : characterCode == character)
				&& this.shift == shift && CtrlOrCommand == ctrlOrCommand && ShortCutKeyMode == mode;
		}

		/// <summary>Names of the WPF key numbers the standard keys use.</summary>
		static readonly Dictionary<int, string> keyNames = new Dictionary<int, string>
		{
			{ 6, "Enter" }, { 13, "Esc" }, { Keys.Space, "Space" }, { Keys.End, "End" }, { Keys.Home, "Home" }, { Keys.Left, "Left" },
			{ 24, "Up" }, { Keys.Right, "Right" }, { 26, "Down" }, { Keys.Delete, "Del" }
		};

		/// <summary>As a menu shows it, e.g. "Ctrl+Shift+S".</summary>
		public override string ToString()
		{
			string name;
			if (KeyCode >= Keys.D0 && KeyCode < Keys.D0 + 10)
				name = ((char)('0' + KeyCode - Keys.D0)).ToString();
			else if (KeyCode >= Keys.A && KeyCode < Keys.A + 26)
				name = ((char)('A' + KeyCode - Keys.A)).ToString();
			else if (KeyCode == 0)
				name = char.ToUpper(characterCode).ToString();
			else if (!keyNames.TryGetValue(KeyCode, out name))
				name = "#" + KeyCode;
			return (CtrlOrCommand ? "Ctrl+" : "") + (shift ? "Shift+" : "") + name;
		}

		/// <summary>WPF key numbers (System.Windows.Input.Key), so the core needs no WPF.</summary>
		internal static class Keys
		{
			internal const int Space = 18, End = 21, Home = 22, Left = 23, Right = 25, Delete = 32, D0 = 34, A = 44;
		}
	}

	[Serializable]
	public class ZuShortCutKeysList : List<ZuShortCutKey>
	{
		public ZuShortCutKeysList() { }

		public ZuShortCutKeysList(IEnumerable<ZuShortCutKey> keys) : base(keys) { }

		/// <summary>Replaces the keys with the standard set.</summary>
		public void Init()
		{
			Clear();
			Add(ShortCutKeyActions.Capture, ZuShortCutKey.Keys.Space, false);
			Add(ShortCutKeyActions.StepForward, ZuShortCutKey.Keys.Right, false);
			Add(ShortCutKeyActions.StepBackward, ZuShortCutKey.Keys.Left, false);
			Add(ShortCutKeyActions.GoToFirstFrame, ZuShortCutKey.Keys.Home, false);
			Add(ShortCutKeyActions.GoToLastFrame, ZuShortCutKey.Keys.End, false);
			Add(ShortCutKeyActions.DeleteFrame, ZuShortCutKey.Keys.Delete, false);
			Add(ShortCutKeyActions.Undo, ZuShortCutKey.Keys.A + 'Z' - 'A', true);
			Add(ShortCutKeyActions.Redo, ZuShortCutKey.Keys.A + 'Y' - 'A', true);
			Add(ShortCutKeyActions.SaveProject, ZuShortCutKey.Keys.A + 'S' - 'A', true);
			Add(ShortCutKeyActions.NewProject, ZuShortCutKey.Keys.A + 'N' - 'A', true);
			Add(ShortCutKeyActions.OpenProject, ZuShortCutKey.Keys.A + 'O' - 'A', true);
			Add(ShortCutKeyActions.CloseProject, ZuShortCutKey.Keys.A + 'W' - 'A', true);
		}

		void Add(ShortCutKeyActions action, int keyCode, bool ctrl)
		{
			Add(new ZuShortCutKey(keyCode, false, ctrl, action, ShortCutKeyModes.Standard));
		}

		/// <summary>The key for the action as a menu shows it; null when none has it.</summary>
		public string KeyForAction(ShortCutKeyActions action)
		{
			ZuShortCutKey key = Find(k => k.action == action);
			return key == null ? null : key.ToString();
		}
	}

	public static class ZuShortCutKeysListExtensions
	{
		/// <summary>The first key matching the press in the mode; null when none does.</summary>
		public static ZuShortCutKey FindKey(this IEnumerable<ZuShortCutKey> keys, char character, int keyCode, bool shift, bool ctrlOrCommand, ShortCutKeyModes mode)
		{
			return keys.FirstOrDefault(k => k.Matches(character, keyCode, shift, ctrlOrCommand, mode));
		}
	}
}
