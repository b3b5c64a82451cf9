/*
 * Turns the outcome of a launcher run into a single process exit code and back again. ExitResult
 * records which family a result belongs to (app, install/update or migration) and the enum value
 * within that family. ToExitCodeInt adds the family's base of 0, 1000 or 2000 to that value.
 * TryDeduceFromExitCodeInt reverses the sum by finding the family whose 1000-wide range holds the
 * code and then the matching enum value. The file also defines the app result codes and a
 * diagnostics upload mode.
 */
using System;

namespace Amazon.MCP.Common.Contracts
{
    public enum EDiagnosticsUploadMode
    {
        UploadOk = 0,
        DontUpload
    }
}

namespace Amazon.MCP.Common
{
    /// <summary>
    /// App-level results take codes 0 to 6 in the App family; Succeeded at 0 is the only value
    /// IsAppSuccess accepts.
    /// </summary>
    public enum EAppResult
    {
        Succeeded = 0,
        UnknownFailed,
        DependencyFailed,
        NoFuelToken,
        FuelTokenInvalid,
        NoProductIdInArgs,
        InvalidProdId,
    }
    
    public class ExitResult
    {
        /// <summary>
        /// Width of each family's block of codes; family bases must stay 1000 apart and every
        /// result value must stay below 1000, or codes from two families would collide.
        /// </summary>
        private const int RANGE = 1000;

        /// <summary>
        /// Each value is the base code of its family's block, and the result value is added to it
        /// to form the exit code.
        /// </summary>
        public enum EResultType
        {
            App = 0,
            InstallUpdateProduct = 1000,
            Migration = 2000
        }

        public EResultType Type { get; private set; }
        public EAppResult AppResult { get; private set; }
        public Contracts.EInstallUpdateProductResult InstallUpdateProductResult { get; private set; }
        public Contracts.EMigrationResult MigrationResult { get; private set; }

        /// <summary>
        /// True only for App-family Succeeded; a successful install/update or migration result
        /// returns false.
        /// </summary>
        public bool IsAppSuccess()
        {
            return Type == EResultType.App && AppResult == EAppResult.Succeeded;
        }

        /// <summary>
        /// Each constructor sets only its own family's result; the other two keep their enum's zero
        /// value and carry no meaning unless Type matches.
        /// </summary>
        public ExitResult(EAppResult result)
        {
            Type = EResultType.App;
            AppResult = result;
        }

        public ExitResult(Contracts.EInstallUpdateProductResult result)
        {
            Type = EResultType.InstallUpdateProduct;
            InstallUpdateProductResult = result;
        }

        public ExitResult(Contracts.EMigrationResult result)
        {
            Type = EResultType.Migration;
            MigrationResult = result;
        }

        /// <summary>
        /// Example: EMigrationResult.GameMigrationFailure is 3 in the Migration family, so it gives
        /// 2000 + 3 = 2003, while App Succeeded gives 0.
        /// </summary>
        public int ToExitCodeInt()
        {
            switch (Type)
            {
                case EResultType.App:
                    return (int) Type + (int) AppResult;
                case EResultType.InstallUpdateProduct:
                    return (int) Type + (int) InstallUpdateProductResult;
                case EResultType.Migration:
                    return (int) Type + (int) MigrationResult;
            }
            // A Type outside the three families falls through to 0, the same code as App success.
            return 0;
        }

        /// <summary>
        /// Formats as code:family/result, e.g. "2003:Migration/GameMigrationFailure".
        /// </summary>
        public override String ToString()
        {
            switch (Type)
            {
                case EResultType.App:
                    return $"{ToExitCodeInt()}:{Type}/{AppResult}";
                case EResultType.InstallUpdateProduct:
                    return $"{ToExitCodeInt()}:{Type}/{InstallUpdateProductResult}";
                case EResultType.Migration:
                    return $"{ToExitCodeInt()}:{Type}/{MigrationResult}";
            }

            return $"{ToExitCodeInt()}: Unknown type";
        }

        /// <summary>
        /// Returns null when no family range holds the code or no defined value in that range
        /// matches, e.g. for -1, 7 or 5000. For example, 2003 gives Migration GameMigrationFailure,
        /// and 1002 gives the InstallUpdateProduct result whose value is 2, if one is defined.
        /// </summary>
        public static ExitResult TryDeduceFromExitCodeInt(int exitCode)
        {
            // Enum.GetValues lists the families in ascending value order; the range test picks the
            // one whose half-open interval from its base to base plus 1000 holds the code.
            foreach (EResultType erType in Enum.GetValues(typeof(EResultType)))
            {
                if (exitCode >= (int) erType && exitCode < (int) erType + RANGE)
                {
                    // found type ( exitCode is within the erType range )
                    switch (erType)
                    {
                        case EResultType.App:
                            foreach (EAppResult result in Enum.GetValues(typeof(EAppResult)))
                            {
                                if (exitCode == (int) result + (int) erType)
                                    return new ExitResult(result);
                            }
                            break;

                        case EResultType.InstallUpdateProduct:
                            foreach (Contracts.EInstallUpdateProductResult result in
                                Enum.GetValues(typeof(Contracts.EInstallUpdateProductResult)))
                            {
                                if (exitCode == (int) result + (int) erType)
                                    return new ExitResult(result);
                            }
                            break;

                        case EResultType.Migration:
                            foreach (Contracts.EMigrationResult result in
                                Enum.GetValues(typeof(Contracts.EMigrationResult)))
                            {
                                if (exitCode == (int) result + (int) erType)
                                    return new ExitResult(result);
                            }
                            break;
                    }
                }
            }
        
            return null;
        }
    }
}
