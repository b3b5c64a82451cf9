/*
 * Base class for every pipe message. Messages are encoded as UTF-8 JSON that carries the message's
 * own type name so the receiver can rebuild the right subclass. GetBytes stamps ReflectedType and
 * serializes. Decode parses the JSON once as the base type to read ReflectedType, then again as
 * that type.
 */
using System;
using System.Text;
using Amazon.MCP.Common.IPC;
using Amazon.MCP.Common.Utilities;
using Equ;
using Newtonsoft.Json;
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
		
		
		/// <summary>
		/// Left out of memberwise equality because it is only filled in during encoding.
		/// </summary>
		[MemberwiseEqualityIgnore]
		public string ReflectedType;

		
		
		[JsonIgnore]
		public object Sender { get; private set; }

		
		
		public IpcMessage(object sender)
		{
			this.Sender = sender;
		}

		
		
		/// <summary>
		/// Not serialized; the receive loop sets it on each decoded message.
		/// </summary>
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
			// A null array throws ArgumentNullException directly. Every other failure below is
			// logged with the raw text and rethrown as IpcMessageDecodeException.
			if (bytes == null)
			{
				throw new ArgumentNullException("bytes");
			}
			string json = "";
			try
			{
				if (bytes.Length == 0)
				{
					throw new Exception("No bytes in message");
				}
				json = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				// The first pass reads only ReflectedType, a name of the form "Namespace.Class,
				// AssemblyName", which Type.GetType resolves.
				Type type = Type.GetType(JsonConvert.DeserializeObject<IpcMessage>(json).ReflectedType);
				// Rejects names that resolve to nothing or to a type that is not an IpcMessage.
				if (type == null || !typeof(IpcMessage).IsAssignableFrom(type))
				{
					throw new IpcMessageDecodeException("Message decode error", null);
				}
				IpcMessage msg = JsonConvert.DeserializeObject(json, type) as IpcMessage;
				if (msg == null)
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
				// Type name plus assembly name without version, the form Decode hands to
				// Type.GetType.
				this.ReflectedType = string.Format("{0}, {1}", this.GetType().FullName, this.GetType().Assembly.GetName().Name);
				return Encoding.UTF8.GetBytes(this.JsonData);
			}
			catch (Exception e)
			{
				FuelLog.Error(e, "Couldn't encode message", new
				{
					Type = this.GetType()
				});
				throw new IpcMessageEncodeException("Message encode error", e);
			}
		}
	}
}
