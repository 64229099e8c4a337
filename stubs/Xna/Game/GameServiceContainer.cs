// Stand-in for XNA Framework 3.1: GameServiceContainer.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        Dictionary<Type, object> m_Services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            m_Services[type] = provider;
        }

        public void RemoveService(Type type)
        {
            m_Services.Remove(type);
        }

        public object GetService(Type type)
        {
            object provider;
            m_Services.TryGetValue(type, out provider);
            return provider;
        }
    }
}
