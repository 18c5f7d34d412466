using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Упорядоченный список интервалов архива (отсортирован по дате окончания).
/// </summary>
public class ArchiveIntervalSet : IItemCollection {
  /// <summary>
  /// The list passed in is wrapped, not copied, so later changes to it by the caller show through
  /// here and bypass the checks made in Validate.
  /// </summary>
  readonly ReadOnlyCollection<TimeInterval> _intervals;

  /// <summary>
  /// Создает экземпляр <see cref="ArchiveIntervalSet"/> из указанного списка интервалов.
  /// </summary>
  /// <param name="archiveIntervals">Список интервалов архива.</param>
  /// <exception cref="ArgumentNullException">Если <paramref name="archiveIntervals"/> является ссылкой на пустое значение</exception>
  /// <exception cref="ArgumentOutOfRangeException">Если <paramref name="archiveIntervals"/> содержит нулевое число интервалов.</exception>
  /// <exception cref="ArgumentException">Если интервалы в <paramref name="archiveIntervals"/> не отсортированы или пересекаются.</exception>
  public ArchiveIntervalSet(List<TimeInterval> archiveIntervals) {
    if (archiveIntervals == null) {
      throw new ArgumentNullException("archiveIntervals");
    }

    if (archiveIntervals.Count == 0) {
      throw new ArgumentOutOfRangeException("archiveIntervals");
    }

    _intervals = new ReadOnlyCollection<TimeInterval>(archiveIntervals);
    // Runs after the wrap so every check sees exactly the sequence that lookups will use.
    Validate();
  }

  /// <summary>
  /// Получает следующий интервал.
  /// </summary>
  /// <param name="interval">Интервал, относительно которого будет получен очередной интервал.</param>
  /// <returns>Интервал или <see langword="null"/>, если интервала с запрошенным смещением не существует.</returns>
  /// <exception cref="System.ArgumentNullException">Если <paramref name="interval"/> является ссылкой на пустое значение.</exception>
  /// <exception cref="System.ArgumentOutOfRangeException">Если <paramref name="interval"/> не содержится в этом списке.</exception>
  public TimeInterval AddItem(TimeInterval interval) {
    // Returns null past the last interval rather than throwing.
    return GetAdjacent(interval, true);
  }

  /// <summary>
  /// Получает предыдущий интервал.
  /// </summary>
  /// <param name="interval">Интервал, относительно которого будет получен очередной интервал.</param>
  /// <returns>Интервал или <see langword="null"/>, если интервала с запрошенным смещением не существует.</returns>
  /// <exception cref="System.ArgumentNullException">Если <paramref name="interval"/> является ссылкой на пустое значение.</exception>
  /// <exception cref="System.ArgumentOutOfRangeException">Если <paramref name="interval"/> не содержится в этом списке.</exception>
  public TimeInterval RemoveItem(TimeInterval interval) {
    return GetAdjacent(interval, false);
  }

  /// <summary>
  /// Возвращает интервал, ближайший к указанному времени.
  /// Если указанное время находится в районе архива, то возвращенный интервал будет содержать это время.
  /// </summary>
  /// <returns>Интервал.</returns>
  public TimeInterval FindAt(DateTime time) {
    // Every interval is scored, so the lookup is linear in the count even though the list is
    // sorted.
    List<KeyValuePair<TimeInterval, double>> distances = new List<KeyValuePair<TimeInterval, double>>();

    foreach (TimeInterval interval in _intervals) {
      double distance = GetDistance(time, interval);
      distances.Add(new KeyValuePair<TimeInterval, double>(interval, distance));
    }

    // List.Sort is not stable, so when two intervals are equally distant, for example a time
    // exactly midway in a gap, which one comes first is not fixed.
    distances.Sort((firstPair, secondPair) => firstPair.Value.CompareTo(secondPair.Value));
    // Cannot fail on empty input because the constructor rejects an empty list.
    return distances.First().Key;
  }

  /// <summary>
  /// Создает копию существующей коллекции интервалов.
  /// </summary>
  /// <returns>Копия существующей коллекции интервалов.</returns>
  public IEnumerable<TimeInterval> GetItems() {
    return _intervals.ToList();
  }

  /// <summary>
  /// Distance in seconds to the nearer end, or zero inside the interval with both ends included.
  /// For example, 10:00:05 against 10:00:00–10:00:03 gives 2.
  /// </summary>
  static double GetDistance(DateTime time, TimeInterval interval) {
    if (time >= interval.Start && time <= interval.End) {
      return 0;
    }

    return Math.Min(Math.Abs((time - interval.Start).TotalSeconds), Math.Abs((time - interval.End).TotalSeconds));
  }

  void Validate() {
    for (int k = 0; k < _intervals.Count; k++) {
      if (_intervals[k].End < _intervals[k].Start) {
        throw new ArgumentException("Начальное время интервала " + k + " меньше конечного");
      }
    }

    // Each interval must start strictly after the previous start and no earlier than the previous
    // end, so touching ends are allowed but overlaps are not.
    for (int k = 0; k < _intervals.Count - 1; k++) {
      if (_intervals[k].Start >= _intervals[k + 1].Start || _intervals[k].End > _intervals[k + 1].Start) {
        throw new ArgumentException("Интервалы не отсортированы");
      }
    }
  }

  TimeInterval GetAdjacent(TimeInterval interval, bool next) {
    if (interval == null) {
      throw new ArgumentNullException("interval");
    }

    // Matching is by Id, so a different instance with the same Id is accepted; if Ids repeat, the
    // first match wins.
    var found = _intervals.FirstOrDefault(item => item.Id == interval.Id);

    if (found == null) {
      throw new ArgumentOutOfRangeException("interval doesnt exist");
    }

    // IndexOf uses the found element, not the argument, so the offset is relative to the stored
    // instance.
    var index = _intervals.IndexOf(found) + (next ? 1 : -1);

    if (index < 0 || index >= _intervals.Count) {
      return null;
    }

    return _intervals[index];
  }
}
