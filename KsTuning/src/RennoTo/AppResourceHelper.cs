using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace KsTuning.RennoTo
{
    static class AppResourceHelper
    {
        /// <summary>
        /// Lets windows be shown when no WPF Application exists yet, for example when hosted from
        /// non-WPF code. It only acts when no Application has been created.
        /// </summary>
        public static void EnsureApplicationResources()
        {
            if (Application.Current == null)
            {
                // Application.Current가 제공되지 않는 경우, Application을 생성한다.
                new Application();

                // MergedDictionaries에 KsTuning에서 사용하는 분류되지 않은 리소스 정보 참조
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("KsTuning;component/Skins/All.xaml", UriKind.Relative)) as ResourceDictionary);

                // 시작 시 윈도우 중 하나를 닫아도 어플리케이션이 종료되지 않도록 설정
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
        }
    }
}
