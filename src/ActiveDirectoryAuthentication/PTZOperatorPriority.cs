using System;
using Gardalor.Config;

namespace ActiveDirectoryAuthentication
{
    /// <summary>
    /// Класс, доступа к потокобезопасному хранению информации о привелегиях
    /// </summary>
    internal class PtzOperatorPriority : IDisposable
    {
        /// <summary>
        /// Событие - при изменении привилегий оповещаем об этом всех
        /// </summary>
        public EventHandler? PriorityChanged;

        /// <summary>
        /// Таймер, который будет возобновлять штатную работу PTZ по истечении определённого времени для пользователей
        /// </summary>
        private readonly CountdownTimer _priorityTimer;

        /// <summary>
        /// Таймер, сбрасывающий маркер оператора по истечении определённого времени
        /// </summary>
        private readonly CountdownTimer _operatorTimer;

        /// <summary>
        /// Объект, используемый для синхронизации доступа
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Текущий приоритет
        /// </summary>
        private volatile PtzPriorityLevel _priorityLevel;

        /// <summary>
        /// Маркер оператора
        /// </summary>
        private Guid _operatorToken = NoToken;

        /// <summary>
        /// Время установки привилегий
        /// </summary>
        private volatile int _setTime = Environment.TickCount;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scheduler">Планировщик</param>
        public PtzOperatorPriority(CommandScheduler scheduler)
        {
            // These 15000 ms and 5000 ms timeouts must match the constants used in CanAcquire,
            // which checks the same windows against _setTime.
            var priorityTimeout = TimeSpan.FromMilliseconds(15000d);
            _priorityTimer = new CountdownTimer(scheduler, priorityTimeout, RestoreTechnicalLevel);
            var operatorTimeout = TimeSpan.FromMilliseconds(5000d);
            _operatorTimer = new CountdownTimer(scheduler, operatorTimeout, ReleaseOperator);
        }

        /// <summary>
        /// Получить текущий приоритет
        /// </summary>
        /// <returns>Текущий приоритет</returns>
        public PtzPriorityLevel GetCurrentLevel()
        {
            lock (_syncRoot)
            {
                return _priorityLevel;
            }
        }

        /// <summary>
        /// Получить маркер оператора
        /// </summary>
        /// <returns>Маркер оператора</returns>
        public Guid GetCurrentToken()
        {
            lock (_syncRoot)
            {
                return _operatorToken;
            }
        }

        /// <summary>
        /// Получить, можно ли выполнить команду в зависимости с учётом текущего приоритета
        /// </summary>
        /// <param name="level">Приоритет для которого требуется узнать, можно ли выполнить команду</param>
        /// <param name="token">Маркер оператора</param>
        /// <returns>Флаг, можно ли выполнить команду</returns>
        public bool CanAcquire(PtzPriorityLevel level, Guid token)
        {
            bool priorityTimedOut;
            bool isCurrentHigher;
            bool isRequestedHigher;
            bool isOtherOperator;
            bool operatorTimedOut;
            lock (_syncRoot)
            {
                // Example: operator A sets a level at time T. Operator B at the same level is
                // refused at T+3 s and allowed from T+5 s. A request at a lower level is refused
                // until T+15 s.
                priorityTimedOut = TickTimeHelper.dUBMPBa0hl(_setTime, 15000d);
                // These comparisons rely on the numeric order of PtzPriorityLevel, where a larger
                // value means a higher priority.
                isCurrentHigher = _priorityLevel > level;
                isRequestedHigher = _priorityLevel < level;
                operatorTimedOut = TickTimeHelper.dUBMPBa0hl(_setTime, 5000d);
                // NoToken means no operator holds control, so any token passes this check.
                isOtherOperator = !Equals(_operatorToken, token) && _operatorToken != NoToken;
            }

            // Если требуемый приоритет выше присутствующего, значит его можно выполнить 
            if (isRequestedHigher)
            {
                // A strictly higher level always wins, whatever the operator and the timers.
                return true;
            }

            // Если требуется приоритет более низкий
            // Если текущее состояние операторское и время не вышло значит его нельзя выполнить
            if (isCurrentHigher && !priorityTimedOut)
            {
                return false;
            }

            // Если присутствует состояние оператора и текущий запрашивающий оператор не является присутствующим оператором
            // Если так и время состояния не вышло, не даём выполняться команду
            if (isOtherOperator && !operatorTimedOut)
            {
                return false;
            }

            // иначе разрешаем выполнять команду
            return true;
        }

        /// <summary>
        /// Установить значение приоритета
        /// </summary>
        /// <param name="level">Текущий приоритет</param>
        /// <param name="token">Маркер оператора</param>
        public void SetPriority(PtzPriorityLevel level, Guid token)
        {
            bool levelChanged;
            bool tokenChanged;
            lock (_syncRoot)
            {
                levelChanged = level != _priorityLevel;
                tokenChanged = !Equals(token, _operatorToken);
                // The set time is refreshed even when nothing else changes, which extends both
                // windows in CanAcquire.
                _setTime = Environment.TickCount;
                _priorityLevel = level;
                _operatorToken = token;
            }

            // The event is raised only on a real change, and outside the lock so that handlers can
            // call back into this class.
            if (!(levelChanged || tokenChanged))
            {
                return;
            }
            // The event is raised outside the lock after the level and token have changed.
            PriorityChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public void Dispose()
        {
            _priorityTimer.Dispose();
            _operatorTimer.Dispose();
            // отписываем обработчики
            PriorityChanged = null;
        }

        /// <summary>
        /// Запустить таймеры
        /// </summary>
        public void ResetTimers()
        {
            _priorityTimer.Restart();
            _operatorTimer.Restart();
        }

        /// <summary>
        /// Вернуть штатный режим для привилегий оператора
        /// </summary>
        private void RestoreTechnicalLevel()
        {
            // The 15 s countdown lowers the level to Technical but keeps the operator token.
            SetPriority(PtzPriorityLevel.Technical, _operatorToken);
        }

        /// <summary>
        /// Сбросить маркер оператора
        /// </summary>
        private void ReleaseOperator()
        {
            // The 5 s countdown clears the operator token but keeps the current level.
            SetPriority(_priorityLevel, NoToken);
        }

        /// <summary>
        /// Маркер отсутствующего оператора
        /// </summary>
        public static readonly Guid NoToken = Guid.Empty;
    }
}
