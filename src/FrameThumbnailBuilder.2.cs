using System;
using System.Windows;
using Gardalor.Archiving;

#region Вспомогательные классы

#endregion

/// <summary>
/// Класс, реализующий создание "кропнутого" изображения из фрагмента (для картинки показа примеров в улучшенном поиске)
/// </summary>
public class FrameThumbnailBuilder
{
    #region Открытые поля

    /// <summary>
    /// Максимальная ширина изображения - превью
    /// </summary>
    public const double MaxThumbnailWidth = 150d;

    #endregion

    #region Закрытые поля

    /// <summary>
    /// Вокруг найденного объекта должна светиться белая область.
    /// Обрезанное изображение должно быть немного больше, чем область, в которой свечение сходит на нет.
    /// Чтоб свечение не было обрезано, нужно сделать обрезанную область больше, чем Rect из блока.
    /// 
    /// Было определено, будет удобнее делать обрезанную область больше на некоторую часть от размеров блока.
    /// Для этого используется такая константа.
    /// </summary>
    const double SquareBlockWidthMultiplier = 0.2;

    /// <summary>
    /// Сервис дешифровки кадров
    /// </summary>
    private readonly IFrameFactoryService frameDecoder;

    #endregion

    #region Конструктор

    /// <summary>
    /// Конструктор класса создания картинки из фрагмента EV видео
    /// </summary>
    /// <param name="frameDecodingService">Сервис, отвечающий за дешифровку изображения</param>
    public FrameThumbnailBuilder(IFrameFactoryService frameDecodingService)
    {
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }

        frameDecoder = frameDecodingService;
    }

    #endregion

    /// <summary>
    /// Создать обрезанное изображение области кадра
    /// </summary>
    /// <param name="img">Кадр</param>
    /// <param name="blockData">Область кадра</param>
    /// <param name="maxSize">Максимальный размер стороны изображения</param>
    /// <returns>Обрезанное изображение</returns>
    public IDecodedVideoFrame CreateThumbnail(
        IDecodedVideoFrame img, FramePartLink blockData, double maxSize)
    {
        // Block positions are fractions of the frame, 0 to 1, so they are multiplied by the frame
        // size below.
        var r = blockData.position;
        // Grows the block by 20% of its size on each side so the glow around the object is not cut
        // off.
        r = GetRectWidth(r, SquareBlockWidthMultiplier);

        //Есть место, откуда нужно взять изображение из каждого блока
        int x = (int)Math.Floor(r.Left * ((IVideoFrame)img).Width);
        int y = (int)Math.Floor(r.Top * ((IVideoFrame)img).Height);

        //Ширина и высота
        int width = (int)Math.Ceiling(r.Width * ((IVideoFrame)img).Width);
        //Если широта слишком маленькая - нужно ее поправить
        if (width < 50)
        {
            width += 20;
            x -= 10;
        }

        int height = (int)Math.Ceiling(r.Height * ((IVideoFrame)img).Height);
        //Если высота слишком маленькая - нужно ее поправить
        if (height < 50)
        {
            height += 20;
            y -= 10;
        }

        // Clamping must run x before width and y before height, since the width and height limits
        // depend on the clamped origin; for a 640-wide frame with x at 600, width is capped at 39.
        Trim(ref x, 0, ((IVideoFrame)img).Width - 1);
        Trim(ref y, 0, ((IVideoFrame)img).Height - 1);
        Trim(ref width, 0, ((IVideoFrame)img).Width - x - 1);
        Trim(ref height, 0, ((IVideoFrame)img).Height - y - 1);

        //Получим Rect с размерами обрезки картинки
        var cropRect = new Int32Rect(x, y, width, height);

        // The longer side decides the scale, so for a 300x100 crop and maxSize 150 the ratio is
        // 0.5 and the result is 150x50.
        double dimension = width;
        if (dimension < height)
        {
            dimension = height;
        }

        double ratio = 1;
        if (dimension > 0)
        {
            ratio = maxSize / dimension;
        }

        // Only shrinking is done; a crop that already fits, or has a zero side, is cropped without
        // resizing.
        if (ratio < 1 && width > 0 && height > 0)
        {
            return frameDecoder.CropFrameToSize(
                img, cropRect, new System.Drawing.Size((int)(width * ratio), (int)(height * ratio)));
        }

        return frameDecoder.CropFrame(img, cropRect);
    }

    #region Закрытые методы

    /// <summary>
    /// Получить расчитанный прямоугольник с некой дельтой
    /// </summary>
    /// <param name="r">Прямоугольник</param>
    /// <param name="deltaMultiplier">Множитель</param>
    /// <returns>Прямоугольник с высчитанной дельтой</returns>
    private static Rect GetRectWidth(Rect r, double deltaMultiplier)
    {
        //Был задан коэффициент deltaMultiplier. Чтоб определить, насколько увеличить картинку.
        //0.3 => данная сторона будет увеличена на 30% с обеих сторон. Таким образом, картинка увеличится на 60%.
        //Таким образом, при deltaMultiplier равным 1, картинка будет увеличена в 3 раза.

        var rect = new Rect
                   {
                       X = Math.Max(0, r.X - r.Width * deltaMultiplier),
                       Y = Math.Max(0, r.Y - r.Height * deltaMultiplier)
                   };
        rect.Width = Math.Min(1, (r.Right + r.Width * deltaMultiplier)) - rect.X;
        rect.Height = Math.Min(1, (r.Bottom + r.Height * deltaMultiplier)) - rect.Y;

        return rect;
} //GetRectWidth

    /// <summary>
    /// Clamps value into the inclusive range; when maxValue is below minValue, only the lower bound
    /// applies.
    /// </summary>
    private static void Trim(ref int value, int minValue, int maxValue)
    {
        if (value < minValue)
        {
            value = minValue;
        }
        else if (value > maxValue)
        {
            value = maxValue;
        }
    }

    #endregion
} //class FrameThumbnailBuilder
