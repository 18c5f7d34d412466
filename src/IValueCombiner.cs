        public interface IValueCombiner {

            IFramesReceiverFactory Combine(IItemStore store,
                IFramesReceiverFactory factory);
        }
