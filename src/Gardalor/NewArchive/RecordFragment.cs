using System;

namespace Gardalor.NewArchive
{
    /// <summary>
    /// Представляет участок архива
    /// </summary>
    [Serializable, GardalorSerializable]
    public struct RecordFragment : IComparable<RecordFragment>
    {
        public readonly DateTime FromTimeUtc;
        public readonly DateTime ToTimeUtc;
        public readonly FragmentTypes FragmentType;

        /// <summary>
        /// Создает новый кусок архива
        /// </summary>
        /// <param name="fromTimeUtc">Начало в архиве, UTC</param>
        /// <param name="toTimeUtc">Окончание в архиве, UTC</param>
        /// <param name="fragmentType">Тип фрагмента</param>
        public RecordFragment(DateTime fromTimeUtc, DateTime toTimeUtc, FragmentTypes fragmentType = FragmentTypes.Normal)
        {
            this.FromTimeUtc = fromTimeUtc;
            this.ToTimeUtc = toTimeUtc;
            this.FragmentType = fragmentType;
        }

        /// <summary>
        /// Сравнить с другим структурой
        /// </summary>
        public int CompareTo(RecordFragment other)
        {
            var fromR = FromTimeUtc.CompareTo(other.FromTimeUtc);
            if (fromR != 0)
                return fromR;

            return ToTimeUtc.CompareTo(other.ToTimeUtc);
        }
    }
}
