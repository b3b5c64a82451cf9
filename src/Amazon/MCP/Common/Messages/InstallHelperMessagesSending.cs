/*
 * Defines the commands the controller sends to the helper. Each is turned into JSON that names its
 * own type by GetBytes, then written to the pipe by Send.
 */
namespace Amazon.MCP.Common.Messages
{
	public class IpcInstallPrereqs : ControllerIpcMessage
	{
		
		
		public IpcInstallPrereqs(object sender, string manifestFile, string installDir) : base(sender)
		{
			this.ManifestFile = manifestFile;
			this.InstallDir = installDir;
		}

		
		public string ManifestFile;
		
		public string InstallDir;
	}
	
	
	public class IpcRegisterUninstaller : ControllerIpcMessage
	{
		
		
		public IpcRegisterUninstaller(object sender, string adgProdId) : base(sender)
		{
			this.ProductId = adgProdId;
		}

		
		public string ProductId;
	}
	
	
	/// <summary>
	/// Passing this through Send marks the session as terminating, so later pipe failures end the
	/// connection instead of relaunching the helper.
	/// </summary>
	public class IpcTerminate : ControllerIpcMessage
	{
		
		public IpcTerminate(object sender) : base(sender)
		{
		}
	}
	
	
	public class IpcCreateGamesLibraryPrimaryPath : ControllerIpcMessage
	{
		
		public IpcCreateGamesLibraryPrimaryPath(object sender) : base(sender)
		{
		}
	}
	
	
	public class IpcEnsureInitialRequirements : ControllerIpcMessage
	{
		
		public IpcEnsureInitialRequirements(object sender) : base(sender)
		{
		}
	}
}
