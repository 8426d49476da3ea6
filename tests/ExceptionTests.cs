/*
 * Checks that each builder exception type derives from both BuilderJtagBaseException and
 * ItpIIBaseException and comes back from a DataContractSerializer round trip as the same type with
 * the same message. Also checks that the base keeps an inner exception.
 */
using System.Runtime.Serialization;
using Intel.DAL.Builders;
using Intel.DAL.Common.BaseException;

namespace Intel.DAL.Builders.Tests
{
    public class ExceptionTests
    {
        public static TheoryData<Type> DerivedTypes => new TheoryData<Type>
        {
            typeof(WrongDestStateException), typeof(RdpiIsNotAvailableException), typeof(ScanLengthLimitExceedException),
            typeof(TdiDataIsWrongException), typeof(InvalidDrLengthException), typeof(InvalidDeviceNodeException),
            typeof(MarkRepeatTimeOutException)
        };

        [Theory]
        [MemberData(nameof(DerivedTypes))]
        public void EachIsCaughtAsBothBasesAndSurvivesSerialization(Type type)
        {
            // Activator needs a public constructor on each type that takes one string.
            var ex = (Exception)Activator.CreateInstance(type, "scan failed")!;
            Assert.IsAssignableFrom<BuilderJtagBaseException>(ex);
            Assert.IsAssignableFrom<ItpIIBaseException>(ex);

            var serializer = new DataContractSerializer(type);
            using var stream = new MemoryStream();
            serializer.WriteObject(stream, ex);
            // WriteObject leaves the stream at its end, so reading starts back at 0.
            stream.Position = 0;
            var copy = (Exception)serializer.ReadObject(stream)!;
            Assert.IsType(type, copy);
            Assert.Equal("scan failed", copy.Message);
        }

        [Fact]
        public void BaseKeepsInnerException()
        {
            var inner = new InvalidOperationException("probe lost");
            Assert.Same(inner, new BuilderJtagBaseException("scan failed", inner).InnerException);
        }
    }
}
