using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to net.tcp://valueA/valueB, where valueA is the server as
    /// host:port and valueB the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Hands each operation's own known types to its serializer, which Mono does not do for
    /// [ServiceKnownType] on a synchronous operation. Used on both ends of the channel.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> types = new List<Type>(knownTypes);
            types.AddRange(this.operation.KnownTypes);
            return new DataContractSerializer(type, name, ns, types);
        }
    }
}
