using System;
using System.Collections.Generic;

namespace Gardalor.Tour
{
    /// <summary>
    /// Ptz-тур
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PtzTour
    {
        /// <summary>
        /// Имя
        /// </summary>
        private string name;
        /// <summary>
        /// Возобновлять движение после ручного управления или нет
        /// </summary>
        private bool continueAfterUserPTZ = true;
        /// <summary>
        /// Куда возвращаться после ручного управления
        /// </summary>
        private PtzTourContinueType continueType = 
            PtzTourContinueType.FromPreviousPreset;
        /// <summary>
        /// Время, через которое возобновлять
        /// </summary>
        private int continueAfterTimeS = 30;
        /// <summary>
        /// Состояния ptz
        /// </summary>
        private List<PtzTourState> states = new List<PtzTourState>();

        /// <summary>
        /// Each new tour gets a fresh id, including one built by the serializer's default
        /// constructor before stored values are applied.
        /// </summary>
        public Guid Id = Guid.NewGuid();

        /// <summary>
        /// Конструктор по умолчанию для сериализации.
        /// </summary>
        public PtzTour()
        {
        }

        /// <summary>
        /// Конструктор для установки имени.
        /// </summary>
        /// <param name="name">имя ptz-тура</param>
        public PtzTour(string name)
        {
            // Other settings keep their field defaults: resume after manual control, from the
            // previous preset, after 30 seconds.
            this.name = name;
        }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Возобновлять движение после ручного управления или нет
        /// </summary>
        public bool ContinueAfterUserPTZ
        {
            get { return this.continueAfterUserPTZ; }
            set { this.continueAfterUserPTZ = value; }
        }

        /// <summary>
        /// Куда возвращаться после ручного управления
        /// </summary>
        public PtzTourContinueType ContinueType
        {
            get { return this.continueType; }
            set { this.continueType = value; }
        }

        /// <summary>
        /// Время, через которое возобновлять
        /// </summary>
        public int ContinueAfterTime
        {
            // The value is in seconds, as the backing field name shows, although the property name
            // carries no unit.
            get { return this.continueAfterTimeS; }
            set { this.continueAfterTimeS = value; }
        }

        /// <summary>
        /// Состояния ptz
        /// </summary>
        public System.Collections.Generic.IEnumerable<PtzTourState> States
        {
            // Returns the live list, so a caller holding it sees later changes and may cast it
            // back to a list.
            get
            {
                return this.states;
            }
        }

        /// <summary>
        /// Добавить состояние
        /// </summary>
        /// <param name="state">состояние</param>
        public void AddState(PtzTourState state)
        {
            this.states.Add(state);
        }

        /// <summary>
        /// Вставить состояние по индексу
        /// </summary>
        /// <param name="index">индекс</param>
        /// <param name="state">состояние</param>
        public void InsertState(int index, PtzTourState state)
        {
            // Index may equal the count to append; anything outside 0..count throws
            // ArgumentOutOfRangeException.
            this.states.Insert(index, state);
        }

        /// <summary>
        /// Удалить состояние
        /// </summary>
        /// <param name="state">состояние</param>
        public void RemoveState(PtzTourState state)
        {
            // Removes only the first match by reference, since PtzTourState does not override
            // Equals; an absent state is ignored.
            this.states.Remove(state);
        }

        /// <summary>
        /// Удалить состояние по индексу
        /// </summary>
        /// <param name="i">индекс</param>
        public void RemoveStateAt(int i)
        {
            // Throws ArgumentOutOfRangeException when i is outside 0..count-1.
            this.states.RemoveAt(i);
        }
    }

    /// <summary>
    /// Состояние для ptz-тура
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class PtzTourState
    {
        /// <summary>
        /// номер пресета
        /// </summary>
        private int presetNum = 1;
        /// <summary>
        /// время задержки на пресете
        /// </summary>
        private int stayingIntervalMs;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="presetNum">номер пресета</param>
        /// <param name="stayingInterval">время задержки на пресете</param>
        public PtzTourState(int presetNum, int stayingInterval)
        {
            // Preset numbers are not checked here; the field default of 1 applies only when set
            // through the property afterwards.
            this.presetNum = presetNum;
            this.stayingIntervalMs = stayingInterval;
        }

        /// <summary>
        /// номер пресета
        /// </summary>
        public int PresetNum
        {
            get { return presetNum; }
            set { presetNum = value; }
        }

        /// <summary>
        /// время задержки на пресете
        /// </summary>
        public int StayingInterval
        {
            // The interval is in milliseconds, unlike the tour's resume time in seconds.
            get { return stayingIntervalMs; }
            set { stayingIntervalMs = value; }
        }
    }
}
