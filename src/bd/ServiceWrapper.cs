/*
 * Builds a WCF client channel for contract T over TCP with transport security. It also swaps each
 * operation's serializer behavior so that serializers are built with that operation's own known
 * types. ServidorKNmFapar.Abrir applies the same static helper to its endpoint, so client and host
 * serialize alike. All work happens in the constructor, which sets Channel once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name.Substring(1));
            ChannelFactory<T> fabrica = new ChannelFactory<T>(binding, direccion);
            AplicarTiposConocidos(fabrica.Endpoint);
            Channel = fabrica.CreateChannel();
        }

        public static void AplicarTiposConocidos(ServiceEndpoint pEndpoint)
        {
            foreach (OperationDescription operacion in pEndpoint.Contract.Operations)
            {
                // The default behavior is removed before the replacement is added, so each
                // operation keeps one data-contract serializer behavior.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorOperacion(operacion));
            }
        }

        class SerializadorOperacion : DataContractSerializerOperationBehavior
        {
            readonly OperationDescription g_operacion;

            public SerializadorOperacion(OperationDescription pOperacion) : base(pOperacion)
            {
                g_operacion = pOperacion;
            }

            /// <summary>
            /// The knownTypes argument is dropped and the operation's own KnownTypes list is passed
            /// instead.
            /// </summary>
            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, g_operacion.KnownTypes);
            }
        }
    }
}
