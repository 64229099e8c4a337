// Stand-in for XNA Framework 3.1: ContentManager (stand-in textures, fonts, effects; other assets from RootDirectory/name.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        Dictionary<string, object> m_Loaded = new Dictionary<string, object>();
        object m_Lock = new object();

        //! the stand-in needs no services
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            // The service provider is ignored, even when null; XNA's ContentManager throws on a
            // null one.
            RootDirectory = rootDirectory;
        }

        //! relative to the program's folder
        public string RootDirectory { get; set; }

        //! Loads an asset once per name ('\' and '/' alike); later calls give the same object.
        public virtual T Load<T>(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            lock (m_Lock)
            {
                object loaded;
                if (m_Loaded.TryGetValue(name, out loaded))
                {
                    return (T)loaded;
                }
                T asset = ReadAsset<T>(name, assetName);
                m_Loaded[name] = asset;
                return asset;
            }
        }

        T ReadAsset<T>(string name, string assetName)
        {
            // Textures, fonts and shaders need no file.
            if (typeof(T) == typeof(Texture2D))
            {
                // Textures, fonts and effects are made without reading any file, unlike XNA, which
                // loads each from its .xnb asset.
                return (T)(object)new Texture2D(Texture2D.PlaceholderSize, Texture2D.PlaceholderSize);
            }
            if (typeof(T) == typeof(SpriteFont))
            {
                return (T)(object)new SpriteFont();
            }
            if (typeof(T) == typeof(Effect))
            {
                return (T)(object)new Effect();
            }

            // Other assets are read from name.xml instead of XNA's .xnb, by the first matching
            // reader found in the loaded assemblies.
            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, name + ".xml");
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + path);
            }
            ContentTypeReader<T> reader = FindReader<T>();
            if (reader == null)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". Cannot find ContentTypeReader for " + typeof(T).FullName + ".");
            }
            using (FileStream stream = File.OpenRead(path))
            using (ContentReader input = new ContentReader(stream))
            {
                return reader.Read(input, default(T));
            }
        }

        //! the first concrete ContentTypeReader<T> subclass in the loaded assemblies
        static ContentTypeReader<T> FindReader<T>()
        {
            Type wanted = typeof(ContentTypeReader<T>);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type != null && !type.IsAbstract && wanted.IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        return (ContentTypeReader<T>)Activator.CreateInstance(type);
                    }
                }
            }
            return null;
        }
    }
}
