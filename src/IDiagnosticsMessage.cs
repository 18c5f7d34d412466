        public interface IDiagnosticsMessage {
            int Priority { get; }

            string GetSummary();

            string SummaryText { get; }

            string DetailText { get; }

            string HelpText { get; }

            string SourceText { get; }
        }
