/*
 * Checks that diagnostic and service block classes take their command codes from MirevelDiagTable
 * and MirevelServiceTable, and that this code is the first byte of each block's ToBuffer. A block
 * type missing from the table gets code Unknow, an empty Desc and a one-byte zero buffer. No panel
 * or link is used: the tests only build blocks and commands.
 */
using System;
using System.Linq;
using SolteRex;
using Xunit;

namespace ValsaNex.Tests
{
    /// <summary>
    /// Diag.xml and Service.xml as the diagnostic and service blocks take their command codes.
    /// </summary>
    public class DiagServiceTablesTests
    {
        [Fact]
        public void DiagnosticBlocksSendTheCommandOfTheirTableEntry()
        {
            var diag = new MirevelDeviceDiag(MirevelDeviceTyp.Mirag_A4_02);

            Assert.NotEmpty(diag.Blocks);
            Assert.All(diag.Blocks, block =>
            {
                Assert.NotEqual(MsrvCommandDiagCode.Unknow, block.Code);
                // The first byte of each diagnostic request must be the code that the table gives
                // for the block's type.
                Assert.Equal((byte)MirevelDiagTable.GetCode(block.Typ), block.ToBuffer()[0]);
            });
            Assert.Equal(MsrvCommandDiagCode.Shl, diag.BlockShls.Code);
            Assert.Equal(MsrvCommandDiagCode.Modem_1, diag.BlockModem1.Code);
            // Test-mode blocks are not held by MirevelDeviceDiag but are built on demand.
            Assert.Equal(new byte[] { (byte)MsrvCommandDiagCode.TestInd }, new MirevelDiagBlockTestInd().ToBuffer());
            Assert.Equal(MsrvCommandDiagCode.Talralia, new MirevelDiagBlockTalralia2().Code);
        }

        [Fact]
        public void ServiceBlocksSendTheCommandOfTheirTableEntry()
        {
            foreach (MirevelServiceBlockTyp typ in Enum.GetValues(typeof(MirevelServiceBlockTyp)).Cast<MirevelServiceBlockTyp>().Where(t => t != MirevelServiceBlockTyp.Unknow))
            {
                // For every service type except Unknow, the table's command code has the same enum
                // name as the block type.
                Assert.Equal(typ.ToString(), MirevelServiceTable.GetCode(typ).ToString());
            }

            var getTm2 = new MirevelServiceBlockGetTm2();
            // Wrapping the block in a service command uses MSRV_SERVICE as the command code. The
            // block's own first byte stays GetTm2.
            var command = new MsrvCommandService(0, getTm2);

            Assert.Equal(MsrvCommandCode.MSRV_SERVICE, command.Code);
            Assert.Equal((byte)MsrvCommandServiceCode.GetTm2, getTm2.ToBuffer()[0]);
            Assert.Equal(MsrvCommandServiceCode.GetShlsDiag, new MirevelServiceBlockGetShlsDiag(new MirevelDiagBlockShls()).Code);
        }

        [Fact]
        public void ADiagnosticTypeMissingFromTheTableGetsTheUnknownCode()
        {
            var block = new UnlistedDiagBlock();

            Assert.Equal(MsrvCommandDiagCode.Unknow, block.Code);
            Assert.Equal("", block.Desc);
            // The buffer holds only the code byte, which is 0 for an unlisted type.
            Assert.Equal(new byte[] { 0 }, block.ToBuffer());
        }

        /// <summary>
        /// A minimal block. Read and Write do nothing useful, so only the type given to the base
        /// constructor matters.
        /// </summary>
        class UnlistedDiagBlock : MirevelDiagBlockBase
        {
            public UnlistedDiagBlock()
                : base(MirevelDiagBlockTyp.Unknow)
            {
            }

            protected override byte[] Read()
            {
                return null;
            }

            protected override bool Write(byte[] buffer)
            {
                return true;
            }
        }
    }
}
