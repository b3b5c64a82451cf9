/*
 * Describes a game's install and running state for messaging, with derived flags. Installed is any
 * state but NotInstalled, and IsUpToDate also excludes InstalledAndNeedsUpdate, so only Installed
 * counts. IsRunning follows RunningState.
 */
using System;

namespace Amazon.MCP.Common.Messages
{
    public enum EGameInstallState
    {
        NotInstalled,
        InstalledAndNeedsUpdate,
        Installed
    }

    public enum EGameRunningState
    {
        NotRunning,
        Running
    }

    public class GameStateInfo : IEquatable<GameStateInfo>
    {
        public Contracts.Game GameRef;
        public EGameInstallState InstallState;
        public EGameRunningState RunningState;
        public bool IsDeveloperMode;

        public bool Installed
        {
            get { return InstallState != EGameInstallState.NotInstalled; }
        }

        public bool IsUpToDate
        {
            get { return Installed && InstallState != EGameInstallState.InstalledAndNeedsUpdate; }
        }

        public bool IsRunning
        {
            get { return RunningState == EGameRunningState.Running; }
        }

        /// <summary>
        /// Equal when both states, developer mode and the game's ProductId.Id match, so GameRef is
        /// compared only by that id. A null other makes the first comparison false, so the result
        /// is false.
        /// </summary>
        public bool Equals(GameStateInfo other)
        {
            return InstallState == other?.InstallState
                && RunningState == other.RunningState 
                && IsDeveloperMode == other.IsDeveloperMode
                && GameRef.ProductId.Id == other.GameRef.ProductId.Id;
        }
    }
}
