/*
 * Holds an id, an optional flag and its own copy of a data object made by CreateReferencedCopy at
 * construction. Dispose releases that copy only once; repeat calls return early, and a null source
 * leaves nothing to release.
 */
namespace ActiveDirectoryAuthentication {
    using Gardalor;
    using System;

    public class ReferencedDataHolder<TData> : IDisposable where TData : class, IReferencedData {
        private readonly int dataId;
        private readonly TData data;
        private readonly bool? optionalFlag;
        private bool isDisposed;

        public int GetDataId() {
            return this.dataId;
        }
        public TData GetData() {
            return this.data;
        }
        public bool? GetOptionalFlag() {
            return this.optionalFlag;
        }

        public ReferencedDataHolder(int dataId, TData source, bool? optionalFlag) {
            this.dataId = dataId;
            this.data = (source == null) ? default(TData) : (TData)source.CreateReferencedCopy();
            this.optionalFlag = optionalFlag;
        }

        public void Dispose() {
            if (this.isDisposed)
                return;
            this.isDisposed = true;
            this.data?.Dispose();
        }
    }
}
