/*
 * Implements the designer's serialization service (as used for copy and paste) on top of
 * ComponentSerializationService. Serialize writes only Control instances into a new store.
 * Deserialize expands such a store back into components. The component service is looked up from
 * the provider on each call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

namespace WelnoDex
{
    class DesignerSerializationService : IDesignerSerializationService
    {
        IServiceProvider serviceProvider;
        public DesignerSerializationService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }
        public ICollection Deserialize(object serializationData)
        {
            // Anything that is not a SerializationStore, including null, yields an empty
            // collection instead of an error.
            SerializationStore store = serializationData as SerializationStore;

            if (store != null)
            {
                ComponentSerializationService compSerService =
                   serviceProvider.GetService(typeof(ComponentSerializationService)) as ComponentSerializationService;

                return compSerService.Deserialize(store);
            }

            return new object[0];
        }
        public object Serialize(ICollection objects)
        {
            ComponentSerializationService compSerService =
                serviceProvider.GetService(typeof(ComponentSerializationService)) as ComponentSerializationService;

            SerializationStore store = null;
            // Leaving the using block closes the store before it is returned, so callers receive a
            // finished store.
            using (store = compSerService.CreateStore())
            {
                foreach (object o in objects)
                { 
                    // Non-Control objects in the collection are skipped silently, so they are lost
                    // in a round trip.
                    if (o is Control)
                         compSerService.Serialize(store, o);
                }        
            }
            return store;
        }
    }
}
