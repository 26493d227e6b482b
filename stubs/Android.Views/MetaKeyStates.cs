// Stand-in for Mono.Android's Android.Views.MetaKeyStates: modifier key bits of a key event (real values).
using System;

namespace Android.Views
{
	[Flags]
	public enum MetaKeyStates
	{
		None = 0,
		ShiftOn = 0x1,
		AltOn = 0x2,
		SymOn = 0x4,
		FunctionOn = 0x8,
		AltLeftOn = 0x10,
		AltRightOn = 0x20,
		ShiftLeftOn = 0x40,
		ShiftRightOn = 0x80,
		CtrlOn = 0x1000,
		CtrlLeftOn = 0x2000,
		CtrlRightOn = 0x4000,
		MetaOn = 0x10000,
		CapsLockOn = 0x100000,
		NumLockOn = 0x200000,
		ScrollLockOn = 0x400000
	}
}
