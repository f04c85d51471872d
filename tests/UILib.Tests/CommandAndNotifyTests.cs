/*
 * Covers the UI helpers: RelayCommand and its typed form, property-change notification named by a
 * lambda, and two progress notifiers, one building a text message and one writing to the console.
 * Each test builds its object, drives it once and checks what was called, raised or written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Xunit;

namespace UILib.Tests
{
    public class CommandAndNotifyTests
    {
        [Fact]
        public void RelayCommand_HandsTheTypedParameterToItsActionAndPredicate()
        {
            var received = new List<int>();
            // The action records every parameter. The predicate enables only values above 2, so 3
            // passes and 2 fails.
            var command = new RelayCommand<int>(v => received.Add(v), v => v > 2);

            command.Execute(5);

            Assert.Equal(new[] { 5 }, received);
            Assert.True(command.CanExecute(3));
            Assert.False(command.CanExecute(2));
        }

        [Fact]
        public void RelayCommand_WithoutPredicateIsAlwaysEnabled()
        {
            int runs = 0;
            var command = new RelayCommand(() => runs++);

            command.Execute(null);

            Assert.Equal(1, runs);
            Assert.True(command.CanExecute(null));
            // A typed command built without a predicate is also always enabled.
            Assert.True(new RelayCommand<string>(s => { }).CanExecute("x"));
        }

        [Fact]
        public void RelayCommand_ParameterOfAnotherTypeThrows()
        {
            var command = new RelayCommand<int>(v => { }, v => true);

            // Execute takes an object. A string handed to a command typed int is cast, not
            // converted, so it throws.
            Assert.Throws<InvalidCastException>(() => command.Execute("5"));
        }

        class Person : BaseNotifyPropertyChanged
        {
            string name;
            public string Name
            {
                get { return name; }
                // The lambda yields the property's name, so the raised name is exactly "Name" with
                // no string literal to keep in step.
                set { name = value; OnPropertyChanged(() => Name); }
            }
        }

        [Fact]
        public void BaseNotifyPropertyChanged_RaisesTheNameOfTheMemberInTheLambda()
        {
            var person = new Person();
            var names = new List<string>();
            person.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            person.Name = "A";

            Assert.Equal(new[] { "Name" }, names);
        }

        [Fact]
        public void FileAsynNotify_BuildsItsMessageFromTotalCompletedAndSpeed()
        {
            var notify = new FileAsynNotify { TimerEnable = false };
            notify.Start(1536.7);

            // The text passed to Advance does not appear in Message.
            notify.Advance(500, "ignored");

            // Before a whole second has passed the speed stays "0KB".
            Assert.Equal("总大小1536，已完成500.0000，平均速度0KB/s", notify.Message);
            Assert.Equal(500, notify.Completed);
        }

        [Fact]
        public void ConsoleAsynNotify_PrintsEachMessageOnItsOwnLine()
        {
            // Console.Out is swapped for a StringWriter and restored in finally, so a failing test
            // cannot leave later tests writing into the writer.
            var old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                var notify = new ConsoleAsynNotify();
                notify.Advance(10, "读取文件开始...");
                notify.Advance(10, "done");
            }
            finally
            {
                Console.SetOut(old);
            }

            // Each Advance writes its text followed by a newline, and the 10 it is given does not
            // appear.
            Assert.Equal("读取文件开始..." + Environment.NewLine + "done" + Environment.NewLine, writer.ToString());
        }
    }
}
