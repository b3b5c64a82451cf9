/*
 * Message types posted on the in-process TinyMessenger hub, covering downloads, goods-sync
 * results, download cancellation and a request for the process to exit.
 */
using System;
using System.Threading;
using Amazon.MCP.Common.Contracts;
using TinyMessenger;

namespace Amazon.MCP.Common.Messages
{
	public class DownloadMessage : TinyMessageBase
	{
		
		
		public DownloadMessage(object sender) : base(sender)
		{
		}
	}
	
	
	public class DownloadFileMessage : DownloadMessage
	{
		
		public string Folder { get; set; }

		
		public string File { get; set; }

		
		public DownloadFileMessage(object sender, string folder, string file) : base(sender)
		{
			this.Folder = folder;
			this.File = file;
		}
	}
	
	
	public class SyncGoodsFailureMessage : TinyMessageBase
	{
		
		/// <summary>
		/// Passing the CancellationTokenSource itself rather than a token lets receivers cancel the
		/// retry wait, not just observe it.
		/// </summary>
		public SyncGoodsFailureMessage(object sender, bool willRetry, CancellationTokenSource waitCancelToken, DateTime nextRetry) : base(sender)
		{
			this.WillRetry = willRetry;
			this.NextRetry = nextRetry;
			this.WaitCancelToken = waitCancelToken;
		}

		
		
		public DateTime NextRetry { get; private set; }

		
		
		public bool WillRetry { get; private set; }

		
		
		public CancellationTokenSource WaitCancelToken { get; private set; }
	}
	
	
	public class SyncGoodsSuccessMessage : TinyMessageBase
	{
		
		public SyncGoodsSuccessMessage(object sender) : base(sender)
		{
		}
	}
	
	
	/// <summary>
	/// The content string is stored by GenericTinyMessage and read back through its Content
	/// property.
	/// </summary>
	public class DownloadCompleteMessage : GenericTinyMessage<string>
	{
		
		public DownloadCompleteMessage(object sender, string content) : base(sender, content)
		{
		}
	}

    /// <summary>
    /// Implements ITinyMessage directly, with a publicly settable Sender, rather than deriving from
    /// TinyMessageBase.
    /// </summary>
    public class MessageDownloadCancel : ITinyMessage
    {
        public MessageDownloadCancel(object sender, ProductId adgProdId)
        {
            Sender = sender;
            AdgProdId = adgProdId;
        }

        public object Sender { get; set; }
        /// <summary>
        /// Readonly field, fixed at construction to the product the cancellation is for.
        /// </summary>
        public readonly ProductId AdgProdId;
    }

	
	/// <summary>
	/// Ask Fuel process to exit
	/// </summary>
	public class FuelShutdownMessage : ITinyMessage
	{
		/// <summary>
		/// Carries the exit code the process should end with.
		/// </summary>
		public FuelShutdownMessage(int exitCode)
		{
			this.ExitCode = exitCode;
		}

		public object Sender { get; private set; }
		
		public int ExitCode { get; private set; }
	}
}
