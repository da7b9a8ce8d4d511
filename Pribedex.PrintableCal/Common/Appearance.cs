/*
 * Colours of a calendar or category. AppearanceData is the protobuf-serialised form; Appearance
 * wraps it and turns the stored ARGB integers back into Color values on each read.
 */
using System.Drawing;
using Pribedex.PrintableCal.Interfaces;
using ProtoBuf;

namespace Pribedex.PrintableCal.Common
{
    /// <summary>
    /// The stored colours of an appearance, as ARGB values.
    /// </summary>
    [ProtoContract]
    public class AppearanceData
    {
        [ProtoMember(1)]
        public int BackColorARGB { get; set; }
        [ProtoMember(2)]
        public int ForeColorARGB { get; set; }
    }

    public class Appearance : IAppearance
    {
        public Appearance(AppearanceData data)
        {
            // Null data becomes a white background with black text, so Data is never null after
            // construction.
            Data = data ?? new AppearanceData { BackColorARGB = Color.White.ToArgb(), ForeColorARGB = Color.Black.ToArgb() };
        }

        public string Source { get; set; }
        public AppearanceData Data { get; }
        public Color BackColor => Color.FromArgb(Data.BackColorARGB);
        public Color ForeColor => Color.FromArgb(Data.ForeColorARGB);
    }
}
