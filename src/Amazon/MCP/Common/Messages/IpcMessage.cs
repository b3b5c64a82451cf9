using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.IPC;
using Amazon.MCP.Common.Utilities;
using Curse.Logging;
using Equ;
using Newtonsoft.Json;
using Polly;
using TinyMessenger;

namespace Amazon.MCP.Common.Messages
{
	public class IpcMessageDecodeException : Exception
	{
		
		public IpcMessageDecodeException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
	
	
	public class IpcMessageEncodeException : Exception
	{
		
		public IpcMessageEncodeException(string msg, Exception inner) : base(msg, inner)
		{
		}
	}
	
	
	public class IpcMessage : MemberwiseEquatable<IpcMessage>, ITinyMessage, IIpcMessage
	{
		
		
		[MemberwiseEqualityIgnore]
		public string ReflectedType;

		
		
		[JsonIgnore]
		public object Sender { get; private set; }

		
		
		public IpcMessage(object sender)
		{
			this.Sender = sender;
		}

		
		
		[JsonIgnore]
		public InstallHelperSession Session { get; set; }

		
		
		[JsonIgnore]
		public string JsonData
		{
			get
			{
				return JsonConvert.SerializeObject(this, Formatting.None);
			}
		}

		
		
		public static IpcMessage Decode(object newSender, byte[] bytes)
		{
			bool flag = bytes == null;
			if (flag)
			{
				throw new ArgumentNullException("bytes");
			}
			string json = "";
			try
			{
				bool flag2 = bytes.Length == 0;
				if (flag2)
				{
					throw new Exception("No bytes in message");
				}
				json = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				Type type = Type.GetType(JsonConvert.DeserializeObject<IpcMessage>(json).ReflectedType);
				bool unknownType = type == null || !typeof(IpcMessage).IsAssignableFrom(type);
				if (unknownType)
				{
					throw new IpcMessageDecodeException("Message decode error", null);
				}
				IpcMessage msg = JsonConvert.DeserializeObject(json, type) as IpcMessage;
				bool flag3 = msg == null;
				if (flag3)
				{
					throw new IpcMessageDecodeException("Message decode error", null);
				}
				msg.Sender = newSender;
				return msg;
			}
			catch (Exception e)
			{
				FuelLog.Error(e, "Couldn't decode message", new
				{
					Json = json
				});
				throw new IpcMessageDecodeException("Message decode error", e);
			}
		}

		
		
		public virtual byte[] GetBytes()
		{
			try
			{
				this.ReflectedType = string.Format("{0}, {1}", base.GetType().FullName, base.GetType().Assembly.GetName().Name);
				char[] d = this.JsonData.ToCharArray();
				byte[] bytes = new byte[Encoding.UTF8.GetByteCount(d)];
				Encoding.UTF8.GetBytes(d, 0, d.Length).CopyTo(bytes, 0);
				return bytes;
			}
			catch (Exception e)
			{
				FuelLog.Error(e, "Couldn't encode message", new
				{
					Type = base.GetType()
				});
				throw new IpcMessageEncodeException("Message encode error", e);
			}
		}
	}
}
