/*
 * Defines the messages the helper sends back: completion replies carrying an EResult,
 * per-prerequisite progress, the terminate acknowledgement and log entries. Each reaches the
 * controller through IpcMessage.Decode and the session queue.
 */
using System;

namespace Amazon.MCP.Common.Messages
{
	public class IpcEnsureInitialRequirementsComplete : InstallHelperIpcMessage
	{
		
		
		/// <summary>
		/// With no parameterless constructor, Json.NET calls this one during Decode. It fills
		/// result from the JSON Result value by name and passes null for sender, which Decode then
		/// replaces.
		/// </summary>
		public IpcEnsureInitialRequirementsComplete(object sender, IpcEnsureInitialRequirementsComplete.EResult result) : base(sender)
		{
			this.Result = result;
		}

		
		public IpcEnsureInitialRequirementsComplete.EResult Result;

		
		/// <summary>
		/// Json.NET writes enums as integers by default, so both processes must keep these members
		/// in the same order.
		/// </summary>
		public enum EResult
		{
			
			Succeeded,
			
			Timeout,
			
			Failure_NoAccess,
			
			Failure_UnknownException
		}
	}
	
	
	public class IpcCreateGamesLibraryPrimaryPathComplete : InstallHelperIpcMessage
	{
		
		
		public IpcCreateGamesLibraryPrimaryPathComplete(object sender, IpcCreateGamesLibraryPrimaryPathComplete.EResult result) : base(sender)
		{
			this.Result = result;
		}

		
		public IpcCreateGamesLibraryPrimaryPathComplete.EResult Result;

		
		public enum EResult
		{
			
			Succeeded,
			
			Timeout,
			
			Failure_Unknown,
			
			Failure_NoAccess,
			
			Failure_UnknownException
		}
	}
	
	
	public class IpcInstallPrereqsComplete : InstallHelperIpcMessage
	{
		
		
		public IpcInstallPrereqsComplete(object sender, IpcInstallPrereqsComplete.EResult result) : base(sender)
		{
			this.Result = result;
		}

		
		public IpcInstallPrereqsComplete.EResult Result;

		
		public enum EResult
		{
			
			Succeeded,
			
			Cancelled,
			
			Timeout,
			
			Failure_Unknown,
			
			Failure_FailedToInstall,
			
			Failure_MissingConfigFile,
			
			Failure_InvalidConfigFile,
			
			Failure_MissingManifest,
			
			Failure_ManifestSignatureFailed,
			
			Failure_FileCorrupt
		}
	}
	
	
	public class IpcRegisterUninstallerComplete : InstallHelperIpcMessage
	{
		
		
		public IpcRegisterUninstallerComplete(object sender, IpcRegisterUninstallerComplete.EResult result) : base(sender)
		{
			this.Result = result;
		}

		
		public IpcRegisterUninstallerComplete.EResult Result;

		
		public enum EResult
		{
			
			Succeeded,
			
			Timeout,
			
			Failure_Unknown,
			
			Failure_UnknownException,
			
			Failure_NoConfigFound,
			
			Failure_NoEntitlement,
			
			Failure_NoInstallInfo,
			
			Failure_RegistryRegistrationFailed
		}
	}
	
	
	public class IpcSinglePrereqInstallComplete : InstallHelperIpcMessage
	{
		
		/// <summary>
		/// Reports one prerequisite executable by name and whether it installed. Json.NET matches
		/// exeName and success to the fields of the same names when decoding.
		/// </summary>
		public IpcSinglePrereqInstallComplete(object sender, string exeName, bool success) : base(sender)
		{
			this.ExeName = exeName;
			this.Success = success;
		}

		
		public string ExeName;
		
		public bool Success;
	}
	
	
	/// <summary>
	/// The reply Stop waits for after sending IpcTerminate; it carries no data.
	/// </summary>
	public class IpcTerminateAck : InstallHelperIpcMessage
	{
		
		public IpcTerminateAck(object sender) : base(sender)
		{
		}
	}
	
	
	/// <summary>
	/// Carries a log entry from the helper with its level and an optional exception.
	/// </summary>
	public class IpcLog : InstallHelperIpcMessage
	{
		
		
		public IpcLog(object sender, IpcLog.ELogType type, string message, Exception ex = null) : base(sender)
		{
			this.Message = message;
			this.Type = type;
			this.Ex = ex;
		}

		
		public string Message;
		
		public IpcLog.ELogType Type;
		
		public Exception Ex;

		
		public enum ELogType
		{
			
			Info,
			
			Warn,
			
			Error
		}
	}
}
