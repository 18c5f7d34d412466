/*
 * Frame search modes as bit values. Nearest is 0, and every other member has one distinct bit; for
 * example, LessOrEqual = 8.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.NewArchive
{
    public enum SearchTypes
    {
        Nearest       = 0b000_000,
        Greater       = 0b000_001,
        Less          = 0b000_010,
        GreaterOrEqual= 0b000_100,
        LessOrEqual   = 0b001_000,
        
        //Здесь только I-Frame. Т.е. поиск ближайшего iFrame
        NearestIFrame = 0b010_000
    }
}
