using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GardeVia.Core.ApplicationUpdates
{
	[GeneratedCode("System.Xml", "4.6.79.0")]
	[XmlType(Namespace = "http://gardevia.com/UpdateSchema.xsd")]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[Serializable]
	public class UpdateType
	{
		private bool _shouldSerializeVersionRev;

		private bool _shouldSerializeVersionBuild;

		private bool _shouldSerializeVersionMinor;

		private bool _shouldSerializeVersionMajor;

		private int _versionMajor;

		private int _versionMinor;

		private int _versionBuild;

		private int _versionRev;

		private List<string> _changes;

		private static XmlSerializer serializer;

		/// <summary>
		/// Get <see cref="Version"/> object using the UpdateType Version values stored in the Major, Minor, Build, and Rev fields.
		/// </summary>
		public Version UpdateVersion
		{
			get
			{
				return new Version(this.VersionMajor, this.VersionMinor, this.VersionBuild, this.VersionRev);
			}
		}

		public UpdateType()
		{
			_changes = new List<string>();
		}

		[XmlElement(Form = XmlSchemaForm.Unqualified)]
		public int VersionMajor
		{
			get
			{
				return _versionMajor;
			}

			set
			{
				_versionMajor = value;
				_shouldSerializeVersionMajor = true;
			}
		}

		[XmlElement(Form = XmlSchemaForm.Unqualified)]
		public int VersionMinor
		{
			get
			{
				return _versionMinor;
			}

			set
			{
				_versionMinor = value;
				_shouldSerializeVersionMinor = true;
			}
		}

		[XmlElement(Form = XmlSchemaForm.Unqualified)]
		public int VersionBuild
		{
			get
			{
				return _versionBuild;
			}

			set
			{
				_versionBuild = value;
				_shouldSerializeVersionBuild = true;
			}
		}

		[XmlElement(Form = XmlSchemaForm.Unqualified)]
		public int VersionRev
		{
			get
			{
				return _versionRev;
			}

			set
			{
				_versionRev = value;
				_shouldSerializeVersionRev = true;
			}
		}

		[XmlArray(Form = XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Change", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
		public List<string> Changes
		{
			get
			{
				return _changes;
			}

			set
			{
				_changes = value;
			}
		}

		private static XmlSerializer Serializer
		{
			get
			{
				if ((serializer == null))
				{
					serializer = new XmlSerializerFactory().CreateSerializer(typeof(UpdateType));
				}
				return serializer;
			}
		}

		public virtual bool ShouldSerializeChanges()
		{
			if (((_changes != null) && (_changes.Count > 0)))
			{
				return true;
			}
			return false;
		}

		public virtual bool ShouldSerializeVersionMajor()
		{
			if (_shouldSerializeVersionMajor)
			{
				return true;
			}
			return (_versionMajor != 0);
		}

		public virtual bool ShouldSerializeVersionMinor()
		{
			if (_shouldSerializeVersionMinor)
			{
				return true;
			}
			return (_versionMinor != 0);
		}

		public virtual bool ShouldSerializeVersionBuild()
		{
			if (_shouldSerializeVersionBuild)
			{
				return true;
			}
			return (_versionBuild != 0);
		}

		public virtual bool ShouldSerializeVersionRev()
		{
			if (_shouldSerializeVersionRev)
			{
				return true;
			}
			return (_versionRev != 0);
		}

		public virtual string Serialize()
		{
			StreamReader sr = null;
			MemoryStream ms = null;
			try
			{
				ms = new MemoryStream();
				XmlWriterSettings xws = new XmlWriterSettings();
				xws.Indent = false;
				XmlWriter xw = XmlWriter.Create(ms, xws);
				Serializer.Serialize(xw, this);
				ms.Seek(0, SeekOrigin.Begin);
				sr = new StreamReader(ms);
				return sr.ReadToEnd();
			}
			finally
			{
				if ((sr != null))
				{
					sr.Dispose();
				}
				if ((ms != null))
				{
					ms.Dispose();
				}
			}
		}

		public static bool Deserialize(string input, out UpdateType obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = Deserialize(input);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public static bool Deserialize(string input, out UpdateType obj)
		{
			System.Exception exception = null;
			return Deserialize(input, out obj, out exception);
		}

		public static UpdateType Deserialize(string input)
		{
			StringReader sr = null;
			try
			{
				sr = new StringReader(input);
				return ((UpdateType)(Serializer.Deserialize(XmlReader.Create(sr))));
			}
			finally
			{
				if ((sr != null))
				{
					sr.Dispose();
				}
			}
		}

		public static UpdateType Deserialize(System.IO.Stream s)
		{
			return ((UpdateType)(Serializer.Deserialize(s)));
		}

		public virtual bool SaveToFile(string fileName, out System.Exception exception)
		{
			exception = null;
			try
			{
				SaveToFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public virtual void SaveToFile(string fileName)
		{
			StreamWriter sw = null;
			try
			{
				string xmlString = Serialize();
				FileInfo xmlFile = new FileInfo(fileName);
				sw = xmlFile.CreateText();
				sw.WriteLine(xmlString);
				sw.Close();
			}
			finally
			{
				if ((sw != null))
				{
					sw.Dispose();
				}
			}
		}

		public static bool LoadFromFile(string fileName, out UpdateType obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = LoadFromFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public static bool LoadFromFile(string fileName, out UpdateType obj)
		{
			System.Exception exception = null;
			return LoadFromFile(fileName, out obj, out exception);
		}

		public static UpdateType LoadFromFile(string fileName)
		{
			FileStream file = null;
			StreamReader sr = null;
			try
			{
				file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(file);
				string xmlString = sr.ReadToEnd();
				sr.Close();
				file.Close();
				return Deserialize(xmlString);
			}
			finally
			{
				if ((file != null))
				{
					file.Dispose();
				}
				if ((sr != null))
				{
					sr.Dispose();
				}
			}
		}
	}

	[GeneratedCode("System.Xml", "4.6.79.0")]
	[XmlType(Namespace = "http://gardevia.com/UpdateSchema.xsd")]
	[XmlRoot("Updates", Namespace = "http://gardevia.com/UpdateSchema.xsd", IsNullable = false)]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[Serializable]
	public class UpdatesRootType
	{
		private List<ApplicationType> _application;

		private static XmlSerializer serializer;

		public UpdatesRootType()
		{
			_application = new List<ApplicationType>();
		}

		[XmlElement("Application", Form = XmlSchemaForm.Unqualified)]
		public List<ApplicationType> Application
		{
			get
			{
				return _application;
			}

			set
			{
				_application = value;
			}
		}

		private static XmlSerializer Serializer
		{
			get
			{
				if ((serializer == null))
				{
					serializer = new XmlSerializerFactory().CreateSerializer(typeof(UpdatesRootType));
				}
				return serializer;
			}
		}

		public virtual bool ShouldSerializeApplication()
		{
			if (((_application != null)
						&& (_application.Count > 0)))
			{
				return true;
			}
			return false;
		}

		public virtual string Serialize()
		{
			StreamReader sr = null;
			MemoryStream ms = null;
			try
			{
				ms = new MemoryStream();
				XmlWriterSettings xws = new XmlWriterSettings();
				xws.Indent = false;
				XmlWriter xw = XmlWriter.Create(ms, xws);
				Serializer.Serialize(xw, this);
				ms.Seek(0, SeekOrigin.Begin);
				sr = new StreamReader(ms);
				return sr.ReadToEnd();
			}
			finally
			{
				if ((sr != null))
				{
					sr.Dispose();
				}
				if ((ms != null))
				{
					ms.Dispose();
				}
			}
		}

		public static bool Deserialize(string input, out UpdatesRootType obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = Deserialize(input);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public static bool Deserialize(string input, out UpdatesRootType obj)
		{
			System.Exception exception = null;
			return Deserialize(input, out obj, out exception);
		}

		public static UpdatesRootType Deserialize(string input)
		{
			StringReader sr = null;
			try
			{
				sr = new StringReader(input);
				return ((UpdatesRootType)(Serializer.Deserialize(XmlReader.Create(sr))));
			}
			finally
			{
				if ((sr != null))
				{
					sr.Dispose();
				}
			}
		}

		public static UpdatesRootType Deserialize(System.IO.Stream s)
		{
			return ((UpdatesRootType)(Serializer.Deserialize(s)));
		}

		public virtual bool SaveToFile(string fileName, out System.Exception exception)
		{
			exception = null;
			try
			{
				SaveToFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public virtual void SaveToFile(string fileName)
		{
			StreamWriter sw = null;
			try
			{
				string xmlString = Serialize();
				FileInfo xmlFile = new FileInfo(fileName);
				sw = xmlFile.CreateText();
				sw.WriteLine(xmlString);
				sw.Close();
			}
			finally
			{
				if ((sw != null))
				{
					sw.Dispose();
				}
			}
		}

		public static bool LoadFromFile(string fileName, out UpdatesRootType obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = LoadFromFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public static bool LoadFromFile(string fileName, out UpdatesRootType obj)
		{
			System.Exception exception = null;
			return LoadFromFile(fileName, out obj, out exception);
		}

		public static UpdatesRootType LoadFromFile(string fileName)
		{
			FileStream file = null;
			StreamReader sr = null;
			try
			{
				file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(file);
				string xmlString = sr.ReadToEnd();
				sr.Close();
				file.Close();
				return Deserialize(xmlString);
			}
			finally
			{
				if ((file != null))
				{
					file.Dispose();
				}
				if ((sr != null))
				{
					sr.Dispose();
				}
			}
		}
	}

	[GeneratedCode("System.Xml", "4.6.79.0")]
	[XmlType(Namespace = "http://gardevia.com/UpdateSchema.xsd")]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[Serializable]
	public class ApplicationType
	{
		private string _name;

		private List<UpdateType> _update;

		private static XmlSerializer serializer;

		public ApplicationType()
		{
			_update = new List<UpdateType>();
		}

		[XmlElement(Form = XmlSchemaForm.Unqualified)]
		public string Name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
			}
		}

		[XmlElement("Update", Form = XmlSchemaForm.Unqualified)]
		public List<UpdateType> Update
		{
			get
			{
				return _update;
			}

			set
			{
				_update = value;
			}
		}

		private static XmlSerializer Serializer
		{
			get
			{
				if ((serializer == null))
				{
					serializer = new XmlSerializerFactory().CreateSerializer(typeof(ApplicationType));
				}
				return serializer;
			}
		}

		public virtual bool ShouldSerializeUpdate()
		{
			if (((_update != null)
						&& (_update.Count > 0)))
			{
				return true;
			}
			return false;
		}

		public virtual bool ShouldSerializeName()
		{
			return (!string.IsNullOrEmpty(_name));
		}

		public virtual string Serialize()
		{
			StreamReader sr = null;
			MemoryStream ms = null;
			try
			{
				ms = new MemoryStream();
				XmlWriterSettings xws = new XmlWriterSettings();
				xws.Indent = false;
				XmlWriter xw = XmlWriter.Create(ms, xws);
				Serializer.Serialize(xw, this);
				ms.Seek(0, SeekOrigin.Begin);
				sr = new StreamReader(ms);
				return sr.ReadToEnd();
			}
			finally
			{
				if ((sr != null))
				{
					sr.Dispose();
				}
				if ((ms != null))
				{
					ms.Dispose();
				}
			}
		}

		public static bool Deserialize(string input, out ApplicationType obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = Deserialize(input);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public static bool Deserialize(string input, out ApplicationType obj)
		{
			System.Exception exception = null;
			return Deserialize(input, out obj, out exception);
		}

		public static ApplicationType Deserialize(string input)
		{
			StringReader sr = null;
			try
			{
				sr = new StringReader(input);
				return ((ApplicationType)(Serializer.Deserialize(XmlReader.Create(sr))));
			}
			finally
			{
				if ((sr != null))
				{
					sr.Dispose();
				}
			}
		}

		public static ApplicationType Deserialize(System.IO.Stream s)
		{
			return ((ApplicationType)(Serializer.Deserialize(s)));
		}

		public virtual bool SaveToFile(string fileName, out System.Exception exception)
		{
			exception = null;
			try
			{
				SaveToFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public virtual void SaveToFile(string fileName)
		{
			StreamWriter sw = null;
			try
			{
				string xmlString = Serialize();
				FileInfo xmlFile = new FileInfo(fileName);
				sw = xmlFile.CreateText();
				sw.WriteLine(xmlString);
				sw.Close();
			}
			finally
			{
				if ((sw != null))
				{
					sw.Dispose();
				}
			}
		}

		public static bool LoadFromFile(string fileName, out ApplicationType obj, out System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = LoadFromFile(fileName);
				return true;
			}
			catch (System.Exception e)
			{
				exception = e;
				return false;
			}
		}

		public static bool LoadFromFile(string fileName, out ApplicationType obj)
		{
			System.Exception exception = null;
			return LoadFromFile(fileName, out obj, out exception);
		}

		public static ApplicationType LoadFromFile(string fileName)
		{
			FileStream file = null;
			StreamReader sr = null;
			try
			{
				file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(file);
				string xmlString = sr.ReadToEnd();
				sr.Close();
				file.Close();
				return Deserialize(xmlString);
			}
			finally
			{
				if ((file != null))
				{
					file.Dispose();
				}
				if ((sr != null))
				{
					sr.Dispose();
				}
			}
		}
	}
}
