/*
 * Defines value types for print header settings: catch tray, duplex mode, orientation, paper size
 * and reduction. Each type wraps one private enum and behaves like a closed enum. Its Parse maps
 * the known integer codes to cached static instances and sends every other integer to that type's
 * unknown value, while IntValue returns the enum's number, so an unrecognised input does not
 * round-trip. Equals, == and != compare only the wrapped enum, Equals returns false for null or
 * another type, and the default value of each struct holds 0, its first listed member.
 */
namespace Fit.Windows.Data.Types
{
#pragma warning disable CS1591
	/// <summary>
	/// 排紙トレイ状態のenum。
	/// </summary>
	public struct CatchTray
	{
		/// <summary>
		/// Unknown takes the next value, 2, so CatchTray.Unknown.IntValue is 2.
		/// </summary>
		private enum Tray
		{
			NotSelected = 0,
			Selected = 1,
			Unknown
		}

		/// <summary>
		/// This is the only field, so default(CatchTray) equals NotSelected.
		/// </summary>
		private readonly Tray tray;

		private CatchTray(Tray tray)
		{
			this.tray = tray;
		}

		public int IntValue
		{
			get { return (int)tray; }
		}

		public static CatchTray Parse(int value)
		{
			// Only 0 and 1 are recognised; Parse(5) or Parse(-1) returns Unknown, whose IntValue
			// is 2, so the original number is lost.
			if (value == 0) return notSelected;
			if (1 == value) return selected;

			return unknown;
		}

		private static readonly CatchTray notSelected = new CatchTray(Tray.NotSelected);
		private static readonly CatchTray selected = new CatchTray(Tray.Selected);
		private static readonly CatchTray unknown = new CatchTray(Tray.Unknown);

		public static CatchTray NotSelected
		{
			get { return notSelected; }
		}

		public static CatchTray Selected
		{
			get { return selected; }
		}

		public static CatchTray Unknown
		{
			get { return unknown; }
		}

		public override bool Equals(object obj)
		{
			// A boxed value of another struct with the same number, or null, gives false.
			return (obj is CatchTray) ? this == (CatchTray)obj : false;
		}

		public override int GetHashCode()
		{
			// Hashes the wrapped enum, matching ==, so equal values hash alike as dictionary keys.
			return this.tray.GetHashCode();
		}

		public static bool operator ==(CatchTray leftHand, CatchTray rightHand)
		{
			return leftHand.tray == rightHand.tray;
		}

		public static bool operator !=(CatchTray leftHand, CatchTray rightHand)
		{
			return leftHand.tray != rightHand.tray;
		}
	}
	/// <summary>
	/// 両面印刷モードのenum。
	/// </summary>
	public struct DuplexMode
	{
		private enum Mode
		{
			SingleSide = 0,
			Top = 1,
			Left = 2,
			Right = 3,
			/// <summary>
			/// Unknown is 4, right after the last real code 3, so Parse(4) and Parse(99) both
			/// return Unknown with IntValue 4.
			/// </summary>
			Unknown = 4
		}

		/// <summary>
		/// default(DuplexMode) holds 0 and therefore equals SingleSide.
		/// </summary>
		private readonly Mode mode;

		private DuplexMode(Mode mode)
		{
			this.mode = mode;
		}

		public int IntValue
		{
			get { return (int)mode; }
		}

		public static DuplexMode Parse(int value)
		{
			// Codes 0 to 3 map to their own instances; every other integer, negative ones
			// included, goes to Unknown.
			if (value == 0) return singleSide;
			if (1 == value) return top;
			if (2 == value) return left;
			if (3 == value) return right;

			return unknown;
		}

		private static readonly DuplexMode singleSide = new DuplexMode(Mode.SingleSide);
		private static readonly DuplexMode top = new DuplexMode(Mode.Top);
		private static readonly DuplexMode left = new DuplexMode(Mode.Left);
		private static readonly DuplexMode right = new DuplexMode(Mode.Right);
		private static readonly DuplexMode unknown = new DuplexMode(Mode.Unknown);

		public static DuplexMode SingleSide
		{
			get { return singleSide; }
		}

		public static DuplexMode Top
		{
			get { return top; }
		}

		public static DuplexMode Left
		{
			get { return left; }
		}

		public static DuplexMode Right
		{
			get { return right; }
		}

		public static DuplexMode Unknown
		{
			get { return unknown; }
		}

		public override bool Equals(object obj)
		{
			return (obj is DuplexMode) ? this == (DuplexMode)obj : false; ;
		}

		public override int GetHashCode()
		{
			return this.mode.GetHashCode();
		}

		public static bool operator ==(DuplexMode leftHand, DuplexMode rightHand)
		{
			return leftHand.mode == rightHand.mode;
		}

		public static bool operator !=(DuplexMode leftHand, DuplexMode rightHand)
		{
			return leftHand.mode != rightHand.mode;
		}
	}
	/// <summary>
	/// 印刷向きのenum。
	/// </summary>
	public struct Orientation
	{
		private enum Orient
		{
			Portrait = 0,
			Landscape = 1,
			/// <summary>
			/// Unknown takes the value 2 implicitly, and default(Orientation) equals Portrait.
			/// </summary>
			Unknown
		}

		private readonly Orient orient;

		private Orientation(Orient orient)
		{
			this.orient = orient;
		}

		public int IntValue
		{
			get { return (int)orient; }
		}

		public static Orientation Parse(int value)
		{
			// Parse(2) returns Unknown, whose IntValue is also 2, the same number an unrecognised
			// code such as 7 becomes.
			if (value == 0) return portrait;
			if (1 == value) return landscape;

			return unknown;
		}

		private static readonly Orientation portrait = new Orientation(Orient.Portrait);
		private static readonly Orientation landscape = new Orientation(Orient.Landscape);
		private static readonly Orientation unknown = new Orientation(Orient.Unknown);

		public static Orientation Portrait
		{
			get { return portrait; }
		}

		public static Orientation Landscape
		{
			get { return landscape; }
		}

		public static Orientation Unknown
		{
			get { return unknown; }
		}

		public override bool Equals(object obj)
		{
			return (obj is Orientation) ? this == (Orientation)obj : false; ;
		}

		public override int GetHashCode()
		{
			return this.orient.GetHashCode();
		}

		public static bool operator ==(Orientation leftHand, Orientation rightHand)
		{
			return leftHand.orient == rightHand.orient;
		}

		public static bool operator !=(Orientation leftHand, Orientation rightHand)
		{
			return leftHand.orient != rightHand.orient;
		}
	}
	/// <summary>
	/// 用紙サイズのenum。
	/// </summary>
	public struct PaperSize
	{
		private enum Size
		{
			PostCard = 0,
			A5 = 1,
			A4 = 2,
			A3 = 3,
			B5 = 4,
			B4 = 5,
			Letter = 6,
			Continuous = 7,
			/// <summary>
			/// Unknown is 8, so PaperSize.FreeSize.IntValue is 8.
			/// </summary>
			Unknown = 8
		}

		private readonly Size size;

		private PaperSize(Size size)
		{
			this.size = size;
		}

		public int IntValue
		{
			get { return (int)size; }
		}

		public static PaperSize Parse(int value)
		{
			// Codes 0 to 7 are recognised; 8 itself and any other integer return the unknown
			// instance, so Parse(12).IntValue is 8 and Parse(12) == PaperSize.FreeSize.
			if (value == 0) return postCard;
			if (1 == value) return a5;
			if (2 == value) return a4;
			if (3 == value) return a3;
			if (4 == value) return b5;
			if (5 == value) return b4;
			if (6 == value) return letter;
			if (7 == value) return continuous;

			return unknown;
		}

		private static readonly PaperSize postCard = new PaperSize(Size.PostCard);
		private static readonly PaperSize a5 = new PaperSize(Size.A5);
		private static readonly PaperSize a4 = new PaperSize(Size.A4);
		private static readonly PaperSize a3 = new PaperSize(Size.A3);
		private static readonly PaperSize b5 = new PaperSize(Size.B5);
		private static readonly PaperSize b4 = new PaperSize(Size.B4);
		private static readonly PaperSize letter = new PaperSize(Size.Letter);
		private static readonly PaperSize continuous = new PaperSize(Size.Continuous);
		private static readonly PaperSize unknown = new PaperSize(Size.Unknown);

		public static PaperSize Postcard
		{
			get { return postCard; }
		}

		public static PaperSize A5
		{
			get { return a5; }
		}

		public static PaperSize A4
		{
			get { return a4; }
		}

		public static PaperSize A3
		{
			get { return a3; }
		}

		public static PaperSize B5
		{
			get { return b5; }
		}

		public static PaperSize B4
		{
			get { return b4; }
		}

		public static PaperSize Letter
		{
			get { return letter; }
		}

		public static PaperSize Continuous
		{
			get { return continuous; }
		}

		/// <summary>
		/// The unknown instance is exposed under the name FreeSize; this type has no property named
		/// Unknown.
		/// </summary>
		public static PaperSize FreeSize
		{
			get { return unknown; }
		}

		public override bool Equals(object obj)
		{
			return (obj is PaperSize) ? this == (PaperSize)obj : false; ;
		}

		public override int GetHashCode()
		{
			return this.size.GetHashCode();
		}

		public static bool operator ==(PaperSize leftHand, PaperSize rightHand)
		{
			return leftHand.size == rightHand.size;
		}

		public static bool operator !=(PaperSize leftHand, PaperSize rightHand)
		{
			return leftHand.size != rightHand.size;
		}
	}
	/// <summary>
	/// 低倍率モードのenum。
	/// </summary>
	public struct ReduceType
	{
		private enum Reduce
		{
			NotReduced = 0,
			ReportToB4 = 1,
			ReportToA4 = 2,
			A3ToA4 = 3,
			B4ToA4 = 4,
			A4x2ToA4x1 = 5,
			/// <summary>
			/// Unknown is 6, following NotReduced at 0 and the five reduction codes 1 to 5.
			/// </summary>
			Unknown = 6
		}

		private readonly Reduce reduce;

		private ReduceType(Reduce reduce)
		{
			this.reduce = reduce;
		}

		public int IntValue { get { return (int)reduce; } }

		public static ReduceType Parse(int value)
		{
			// Codes 0 to 5 are recognised; Parse(6) and Parse(-3) both return Unknown with
			// IntValue 6.
			if (value == 0) return notReduced;
			if (1 == value) return reportToB4;
			if (2 == value) return reportToA4;
			if (3 == value) return a3toA4;
			if (4 == value) return b4ToA4;
			if (5 == value) return a4x2ToA4x1;

			return unknown;
		}

		private static readonly ReduceType notReduced = new ReduceType(Reduce.NotReduced);
		private static readonly ReduceType reportToB4 = new ReduceType(Reduce.ReportToB4);
		private static readonly ReduceType reportToA4 = new ReduceType(Reduce.ReportToA4);
		private static readonly ReduceType a3toA4 = new ReduceType(Reduce.A3ToA4);
		private static readonly ReduceType b4ToA4 = new ReduceType(Reduce.B4ToA4);
		private static readonly ReduceType a4x2ToA4x1 = new ReduceType(Reduce.A4x2ToA4x1);
		private static readonly ReduceType unknown = new ReduceType(Reduce.Unknown);

		public static ReduceType NotReduced
		{
			get { return notReduced; }
		}

		public static ReduceType ReportToB4
		{
			get { return reportToB4; }
		}

		public static ReduceType ReportToA4
		{
			get { return reportToA4; }
		}

		public static ReduceType A3ToA4
		{
			get { return a3toA4; }
		}

		public static ReduceType B4ToA4
		{
			get { return b4ToA4; }
		}

		public static ReduceType A4x2ToA4x1
		{
			get { return a4x2ToA4x1; }
		}

		public static ReduceType Unknown
		{
			get { return unknown; }
		}

		public override bool Equals(object obj)
		{
			return (obj is ReduceType) ? this == (ReduceType)obj : false; ;
		}

		public override int GetHashCode()
		{
			return this.reduce.GetHashCode();
		}

		public static bool operator ==(ReduceType leftHand, ReduceType rightHand)
		{
			// Equality depends only on the wrapped enum, so two values produced by Parse from
			// different unrecognised codes compare equal.
			return leftHand.reduce == rightHand.reduce;
		}

		public static bool operator !=(ReduceType leftHand, ReduceType rightHand)
		{
			return leftHand.reduce != rightHand.reduce;
		}
	}
#pragma warning restore CS1591
}
