// 启动程序：代替引擎加载场景，从标准输入逐行读命令
GameScene scene = new GameScene();
string line;
// Runs until standard input ends; each line becomes one command.
while ((line = System.Console.ReadLine()) != null)
    scene.Run(line);
