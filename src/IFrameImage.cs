using Gardalor;
using System;
using System.Drawing;

        /// <summary>
        /// Combines pixel access, reference counting and metadata. Because both IDisposable and
        /// IReferencedData are inherited, implementers must keep disposal and reference release
        /// consistent.
        /// </summary>
        public interface IFrameImage : IDisposable, IReferencedData, IVideoFrame2,
            IFrameMetadata {
            Bitmap ToBitmap();

            ImageData ToImageData();

            /// <summary>
            /// Separate from IVideoFrame2.Clone so the copy keeps the IFrameImage type without a
            /// cast.
            /// </summary>
            IFrameImage Clone2();

            byte[] Data { get; }
        }
