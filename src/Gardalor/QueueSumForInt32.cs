using System.Collections.Generic;

namespace Gardalor
{
    /// <summary>
    /// Пошаренная Queue{System.Int32}; Если при Enqueue длинна Queue становися больше чем _maxLength, эквивалент Dequeue();
    /// </summary>
    public class QueueSumForInt32: Queue<int>
    {
        #region Public Properties
        /// <summary>
        /// Сумма всех всех значений в Queue
        /// </summary>
        public int SumOfItems => _summOfItemsInQueue;
        #endregion

        #region Private Fields
        readonly int _maxLength;
        int _summOfItemsInQueue = 0;
        #endregion
        #region CTor
        /// <summary>
        /// maxLength is not validated. With 0, every enqueued item is removed at once and the sum
        /// stays 0.
        /// </summary>
        public QueueSumForInt32(int maxLength)
        {
            _maxLength = maxLength;
        }
        #endregion
        #region Public Methods
        public new void Enqueue(int item)
        {
            base.Enqueue(item);
            // The sum is not checked for overflow, so a large total wraps around.
            _summOfItemsInQueue += item;

            //если Queue Count переваливает за maxLength
            if (Count > _maxLength)
//    Вычисть значение, которое было в начале Queue;
                _summOfItemsInQueue -= Dequeue();
        }
        #endregion
    }
}
