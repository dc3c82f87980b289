// بديل برنامج التثبيت: يطبع أنه شُغّل ومن أي ملف
using System;

static class Installer
{
    static void Main() => Console.WriteLine("تم تشغيل المثبت من: " + typeof(Installer).Assembly.Location);
}
