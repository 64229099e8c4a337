// Stand-in for XNA Framework 3.1: ContentManager (stand-in textures, fonts, effects; other assets from RootDirectory/name.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        Dictionary<string, object> m_Loaded = new Dictionary<string, object>();
        object m_Lock = new object();

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, "")
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }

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
                    if (!(loaded is T))
                    {
                        throw new ContentLoadException("Error loading \"" + assetName + "\". It was already loaded as " + loaded.GetType().Name + ", not " + typeof(T).Name + ".");
                    }
                    return (T)loaded;
                }
                T asset = ReadAsset<T>(name, assetName);
                m_Loaded[name] = asset;
                return asset;
            }
        }

        public virtual void Unload()
        {
            lock (m_Lock)
            {
                foreach (object asset in m_Loaded.Values)
                {
                    IDisposable disposable = asset as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                m_Loaded.Clear();
            }
        }

        public void Dispose()
        {
            Unload();
        }

        T ReadAsset<T>(string name, string assetName)
        {
            // Textures, fonts and shaders need no file.
            if (typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Texture))
            {
                Texture2D texture = new Texture2D(Device(), Texture2D.PlaceholderSize, Texture2D.PlaceholderSize);
                texture.Name = name;
                return (T)(object)texture;
            }
            if (typeof(T) == typeof(SpriteFont))
            {
                return (T)(object)new SpriteFont(name);
            }
            if (typeof(T) == typeof(Effect))
            {
                return (T)(object)new Effect(Device(), name);
            }

            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory ?? "", name + ".xml");
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + path);
            }
            ContentTypeReader<T> reader = FindReader<T>();
            if (reader == null)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". Cannot find ContentTypeReader for " + typeof(T).FullName + ".");
            }
            try
            {
                using (FileStream stream = File.OpenRead(path))
                using (ContentReader input = new ContentReader(this, stream, assetName))
                {
                    return reader.Read(input, default(T));
                }
            }
            catch (ContentLoadException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
            }
        }

        GraphicsDevice Device()
        {
            if (ServiceProvider == null)
            {
                return null;
            }
            IGraphicsDeviceService service = ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            return service != null ? service.GraphicsDevice : null;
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
