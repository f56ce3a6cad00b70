/*
 * Exercises the managed sequence and circular acquisition wrappers against a board reporting 640
 * by 480 frames of one byte per pixel. The tests check frame filling, buffer rotation, status
 * flags, general-purpose inputs and outputs, error handling and cleanup. Most tests open a board
 * by index, call Setup to allocate or adopt buffers, then wait on frame, sequence or error events
 * before Cleanup or Dispose. Expected pixel values follow (frame count + x + y) mod 256, read
 * through Pixel. Circular tests that must keep running over overwritten frames first switch the
 * error mode to Ignore.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NUnit.Framework;

namespace Tests;

public class AcquisitionTests
{
    private const uint Ignore = (uint)ManagedOverwriteMethod.Ignore;

    /// <summary>
    /// Reads one byte, assuming rows 640 bytes wide; for example (600, 7) reads offset 7 * 640 +
    /// 600 = 5080.
    /// </summary>
    private static byte Pixel(IntPtr frame, int x, int y)
    {
        return Marshal.ReadByte(frame, y * 640 + x);
    }

    [Test]
    public void SequenceFillsItsBuffersOnce()
    {
        using (var seq = new ManagedSequence(0))
        {
            var info = new ManBufferInfo();
            // With four buffers the sequence fills each once and stops, so the sequence wait
            // returns 0 and four frames are counted.
            seq.Setup(4, 0);
            Assert.AreEqual(0, seq.WaitForSequenceDone(1000));
            Assert.AreEqual(4, seq.GetCurrentFrameAcquired());
            seq.GetBufferInfo(3, info);
            Assert.AreEqual(3, info.m_FrameCount);
            Assert.AreEqual(0.04, info.m_TimeStamp.m_TotalSec, 1e-9);
            // Frame 3 at (600, 7) should hold (3 + 600 + 7) % 256 = 610 % 256 = 98.
            Assert.AreEqual((3 + 600 + 7) % 256, Pixel(info.m_BufData, 600, 7));
            // Clearing the info resets both lines acquired and frame count, so their sum reads
            // zero.
            seq.ClearBufferInfo();
            seq.GetBufferInfo(3, info);
            Assert.AreEqual(0, info.m_NumLinesAcquired + info.m_FrameCount);
            // Cleanup lets the same object be set up again with another layout.
            seq.Cleanup();

            // The third argument is checked below as alignment: the buffer address must be a
            // multiple of 4096.
            seq.Setup(3, 0, 4096);
            // After these settings the first finished frame is expected in buffer 1 rather than
            // buffer 0.
            seq.SequenceSettings(1, 2);
            Assert.AreEqual(0, seq.WaitForFrameDone(1000, info));
            Assert.AreEqual(1, info.m_BufferNumber);
            Assert.AreEqual(0, info.m_BufData.ToInt64() % 4096);
            Assert.AreEqual(0, seq.WaitForSequenceDone(1000));
        }
    }

    [Test]
    public void CircularGoesRoundItsBuffers()
    {
        using (var cir = new ManagedCircular(0))
        {
            var info = new ManBufferInfo();
            // Ignore keeps the acquisition running when it laps buffers the test has not taken
            // yet.
            cir.SetCircularErrorMode(Ignore);
            cir.Setup(3, 0, 256);
            for (int i = 0; i < 4; i++)
            {
                Assert.AreEqual(0, cir.WaitForFrameDone(1000, info));
                // Buffers are reused in order, so frame counts 0, 1, 2, 3 map to buffers 0, 1, 2,
                // 0.
                Assert.AreEqual(info.m_FrameCount % 3, info.m_BufferNumber);
            }
            Assert.AreEqual(0, info.m_BufData.ToInt64() % 256);
            Assert.AreEqual(0, cir.WaitForFrameDone(1000));
            // The pause lets more frames queue before Close, so the queue is non-empty afterwards.
            Thread.Sleep(30);
            cir.Close();
            uint queued = cir.GetBufferQueueSize();
            Assert.That(queued, Is.GreaterThan(0));
            Assert.AreEqual(0, cir.WaitForFrameDone(1000, info));
            // Taking one item off the queue leaves the reported count one below the size read
            // before it.
            Assert.AreEqual(queued - 1, info.m_NumItemsOnQueue);
            Assert.AreEqual((uint)ManagedCirBufferStatus.Fresh, cir.GetBufferStatus(info.m_BufferNumber));
            cir.SetBufferStatus(info.m_BufferNumber, (uint)ManagedBufferStatus.Hold);
            Assert.AreEqual((uint)ManagedCirBufferStatus.Hold, cir.GetBufferStatus(info.m_BufferNumber));
            cir.Cleanup();
        }
    }

    [Test]
    public void BoardInfoFlagsAndCounts()
    {
        // Not in a using block, because the board handle is checked after Dispose.
        var seq = new ManagedSequence(1);
        Assert.AreEqual((uint)ManagedBoardModel.KbnCXP4, seq.GetBoardInfo((uint)ManagedInquireParams.Model));
        Assert.AreEqual(640, seq.GetBoardInfo((uint)ManagedInquireParams.XSize));
        Assert.AreEqual(480, seq.GetBoardInfo((uint)ManagedInquireParams.YSize));
        Assert.AreEqual(640 * 480, seq.GetBoardInfo((uint)ManagedInquireParams.FrameSize));
        // An inquiry parameter the board does not answer returns all bits set.
        Assert.AreEqual(0xFFFFFFFF, seq.GetBoardInfo(2));
        Assert.AreEqual(6, seq.GetMajorVersion());
        Assert.AreEqual(0x401, seq.GetMinorVersion());
        Assert.AreNotEqual(IntPtr.Zero, seq.GetBoardHandle());
        seq.Setup(2, 0);
        // The start flag is still false right after Setup, before any wait.
        Assert.IsFalse(seq.GetAcqStartFlag());
        seq.WaitForSequenceDone(1000);
        Assert.IsTrue(seq.GetAcqStartFlag() && seq.GetAcqStopFlag());
        Assert.IsFalse(seq.GetAcqAbortFlag() || seq.GetAcqPauseFlag());
        Assert.AreEqual(2, seq.GetNumberOfFramesAcquired());
        Assert.AreEqual(0, seq.GetNumberOfFramesOverwritten());
        var info = new ManBufferInfo();
        seq.GetBufferInfo(1, info);
        Assert.AreEqual(480, info.m_NumLinesAcquired);
        // Buffer 1 holds frame 1, so its first pixel is (1 + 0 + 0) % 256 = 1 until ClearBuffers
        // zeroes it.
        Assert.AreEqual(1, Pixel(info.m_BufData, 0, 0));
        seq.ClearBuffers();
        Assert.AreEqual(0, Pixel(info.m_BufData, 0, 0));
        seq.Dispose();
        Assert.AreEqual(IntPtr.Zero, seq.GetBoardHandle());

        using (var cir = new ManagedCircular(0))
        {
            // Ending with Close sets the stop flag, while Cleanup without Close sets the abort
            // flag instead.
            cir.Setup(2, 0);
            cir.WaitForFrameDone(1000);
            cir.Close();
            Assert.IsTrue(cir.GetAcqStopFlag());
            cir.Cleanup();
            cir.Setup(2, 0);
            cir.WaitForFrameDone(1000);
            cir.Cleanup();
            Assert.IsTrue(cir.GetAcqAbortFlag());
        }
    }

    [Test]
    public void GeneralPurposeOutputsReachTheInputs()
    {
        using (var cir = new ManagedCircular(0))
        {
            // Outputs 2 and 4 read back on the input of the same number; number 7 is rejected with
            // an exception.
            cir.SetGPOut(2, 1);
            Assert.AreEqual(1, cir.GetGPIn(2));
            cir.SetGPOut(4, 1);
            Assert.AreEqual(1, cir.GetGPIn(4));
            Assert.Throws<ApplicationException>(() => cir.SetGPOut(7, 1));
        }
    }

    [Test]
    public void LappingAWaitingBufferStopsWithAnError()
    {
        using (var cir = new ManagedCircular(0))
        {
            // Left in the default error mode, two buffers are lapped while one is still waiting to
            // be taken, so the acquisition stops and WaitForError returns the error code.
            cir.Setup(2, 0);
            cir.WaitForFrameDone(1000);
            Assert.AreEqual(0x20001, cir.WaitForError()); // the stand-in's overwrite error
            Assert.AreEqual(1, cir.GetError());
            cir.Cleanup();
            // After Cleanup no error is pending, so the wait returns 0.
            Assert.AreEqual(0, cir.WaitForError());
        }
    }

    [Test]
    public void IgnoreModeCountsOverwrittenFramesAndGoesOn()
    {
        using (var cir = new ManagedCircular(0))
        {
            cir.SetCircularErrorMode(Ignore);
            cir.Setup(2, 0);
            cir.WaitForFrameDone(1000);
            // The pause lets the acquisition lap its two buffers so overwritten frames are
            // counted.
            Thread.Sleep(50);
            Assert.That(cir.GetNumberOfFramesOverwritten(), Is.GreaterThan(0));
            Assert.AreEqual(0, cir.WaitForFrameDone(1000));
        }
    }

    [Test]
    public void AHeldBufferIsPassedOver()
    {
        using (var cir = new ManagedCircular(0))
        {
            var info = new ManBufferInfo();
            cir.SetCircularErrorMode(Ignore);
            cir.Setup(3, 0);
            // Buffer 1 is held before any frame arrives, so the four waits should only report
            // buffers 0 and 2.
            cir.SetBufferStatus(1, (uint)ManagedBufferStatus.Hold);
            for (int i = 0; i < 4; i++)
            {
                cir.WaitForFrameDone(1000, info);
                Assert.AreNotEqual(1, info.m_BufferNumber);
            }
        }
    }

    [Test]
    public void CleanupEndsAWaitForError()
    {
        using (var seq = new ManagedSequence(0))
        {
            seq.Setup(2, 0);
            // WaitForError blocks on a worker thread; the sleep lets it start waiting before
            // Cleanup releases it with 0.
            Task<uint> wait = Task.Run(() => seq.WaitForError());
            Thread.Sleep(20);
            seq.Cleanup();
            Assert.IsTrue(wait.Wait(1000));
            Assert.AreEqual(0, wait.Result);
        }
    }

    [Test]
    public unsafe void SetupWithCallersMemoryFillsIt()
    {
        // Both acquisitions reuse these two frame-sized blocks, which are freed only after both
        // have been disposed.
        IntPtr[] memory = { Marshal.AllocHGlobal(640 * 480), Marshal.AllocHGlobal(640 * 480) };
        var info = new ManBufferInfo();
        foreach (ManagedBufferInterface acq in new ManagedBufferInterface[] { new ManagedSequence(0), new ManagedCircular(0) })
        {
            using (acq)
            {
                acq.Setup(new List<IntPtr>(memory), 2, 0);
                acq.WaitForFrameDone(1000, info);
                // Frame 0 at (4, 5) gives 0 + 4 + 5 = 9.
                Assert.AreEqual(9, Pixel(memory[0], 4, 5));
                acq.Cleanup();
                // fixed pins the managed pointer array so its address can be passed as byte**.
                fixed (IntPtr* buffers = memory)
                {
                    acq.Setup((byte**)buffers, 2, 0);
                }
                // The first wait fills memory[0]; the second fills memory[1] with frame 1, giving
                // 1 + 4 + 5 = 10.
                acq.WaitForFrameDone(1000);
                acq.WaitForFrameDone(1000, info);
                Assert.AreEqual(10, Pixel(memory[1], 4, 5));
            }
        }
        Marshal.FreeHGlobal(memory[0]);
        Marshal.FreeHGlobal(memory[1]);
    }

    [Test]
    public void WaitsAfterTheSequenceAnswerWhy()
    {
        using (var seq = new ManagedSequence(0))
        {
            seq.Setup(1, 0);
            // A zero timeout before the only frame is ready throws instead of returning a code.
            Assert.Throws<TimeoutException>(() => seq.WaitForFrameDone(0));
            Assert.AreEqual(0, seq.WaitForFrameDone(1000));
            // Once the single frame has been taken, frame waits return a stop code and, after
            // Cleanup, a cleanup code.
            Assert.AreEqual((uint)ManagedFrameDoneReturns.AcqusitionStopped, seq.WaitForFrameDone(1000));
            seq.Cleanup();
            Assert.AreEqual((uint)ManagedFrameDoneReturns.CleanupCalled, seq.WaitForFrameDone(1000));
            Assert.AreEqual((uint)ManagedSeqDoneReturns.CleanupCalled, seq.WaitForSequenceDone(1000));
        }
    }
}
