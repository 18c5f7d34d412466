namespace Gardalor.Analysis.TrackerNS
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Field order and types must match the native background model parameters, since the struct is
    /// passed by layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ChannelBackParams
    {
        public int pyrCount;        //Количество итераций (вырезание уровней)
        public int pyrEdgeFirst;    //На первой итерации считать границы светлых и темных блобов
        public int pyrEdgeLast;     //На последней итерации считать границы светлых и темных блобов
        public int pyrNo;      //количество остаточных перепадов, при превышении которых считается, что фон исчез 
        public int threshold;   //Порог
        public int morph;       //Вышину Морфологического фильтра для FG->BG
        public float movingObjectSec; //Устанавливает время, через которое объект появляющийся на фоне, в течение которого он не движется, становится статическим
    }
}
